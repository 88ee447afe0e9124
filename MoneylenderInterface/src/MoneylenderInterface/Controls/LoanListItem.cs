using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using MoneylenderEntities3.ListOfLoans;
using Row = Moneylender3.Admin.Loan;

namespace MoneylenderInterface.Controls
{
    /// <summary>
    /// Draws one loan of the list: the account number, then the list's columns in the widths of the
    /// header, coloured by the loan's status when due accounts are highlighted, and the badge of
    /// that status.
    /// </summary>
    public class LoanListItem : UserControl
    {
        private static Brush currentBrush, dueBrush, lateBrush, closedBrush, applicationBrush;

        public LoanListItem(Row row)
        {
            DataContext = row;
            Loaded += (sender, e) => Render();
        }

        /// <summary>
        /// The colours of the statuses, taken again from the system's colours.
        /// </summary>
        public static void ResetStandardBrushes()
        {
            currentBrush = SystemColors.WindowTextBrush;
            dueBrush = Brushes.DarkGoldenrod;
            lateBrush = Brushes.Firebrick;
            closedBrush = SystemColors.GrayTextBrush;
            applicationBrush = Brushes.SteelBlue;
        }

        public void Render()
        {
            if (currentBrush == null)
                ResetStandardBrushes();
            var row = (Row)DataContext;
            string[] widths = Common.Settings.ColumnWidths.Split(';');
            var panel = new StackPanel { Orientation = Orientation.Horizontal };
            panel.Children.Add(Cell(Value(row, "LoanAccountNumber"), Width(widths, 0)));
            for (int i = 0; i < Common.Settings.Columns.Length; i++)
                panel.Children.Add(Cell(Value(row, Common.Settings.Columns[i]), Width(widths, i + 1)));
            panel.Children.Add(StatusBadge(row.Summary.DisplayStatus));
            Foreground = StatusBrush(row.Summary.DisplayStatus);
            Content = panel;
        }

        private static Brush StatusBrush(LoanDisplayStatus status)
        {
            if (!LoanSummary.HighlightDueAccounts)
                return currentBrush;
            switch (status)
            {
                case LoanDisplayStatus.Due: return dueBrush;
                case LoanDisplayStatus.Late:
                case LoanDisplayStatus.L30:
                case LoanDisplayStatus.L60:
                case LoanDisplayStatus.L90:
                case LoanDisplayStatus.Severe: return lateBrush;
                case LoanDisplayStatus.Satisfied:
                case LoanDisplayStatus.Shorted:
                case LoanDisplayStatus.Denied: return closedBrush;
                case LoanDisplayStatus.Application: return applicationBrush;
                default: return currentBrush;
            }
        }

        /// <summary>
        /// The badge of each status the portfolio gives a loan (Controls/Status).
        /// </summary>
        private static UserControl StatusBadge(LoanDisplayStatus status)
        {
            switch (status)
            {
                case LoanDisplayStatus.Shorted: return new Status.LoanClosedUnsatisfied();
                case LoanDisplayStatus.Satisfied: return new Status.LoanClosedSatisfied();
                case LoanDisplayStatus.Denied: return new Status.LoanApplicationDenied();
                case LoanDisplayStatus.Application: return new Status.LoanApplication();
                case LoanDisplayStatus.Due: return new Status.LoanDue();
                case LoanDisplayStatus.Late: return new Status.LoanLate();
                case LoanDisplayStatus.L30: return new Status.LoanLate30();
                case LoanDisplayStatus.L60: return new Status.LoanLate60();
                case LoanDisplayStatus.L90: return new Status.LoanLate90();
                case LoanDisplayStatus.Severe: return new Status.LoanLateSvr();
                default: return new Status.LoanCurrent();
            }
        }

        private static string Value(Row row, string column)
        {
            int index = Common.currentSettings.GetColumnIndex(column);
            return index < 0 || index >= row.Summary.DisplayValues.Length ? "" : row.Summary.DisplayValues[index];
        }

        /// <summary>
        /// The saved width of a column (as LoanListHeader reads it), plus the resizer beside it.
        /// </summary>
        private static double Width(string[] widths, int index)
        {
            double width;
            if (index >= widths.Length || !double.TryParse(widths[index], out width))
                width = 100;
            return System.Math.Max(width, LoanListHeader.MinColumnWidth) + 4;
        }

        private static TextBlock Cell(string text, double width)
        {
            return new TextBlock { Text = text, Width = width, TextTrimming = TextTrimming.CharacterEllipsis, Padding = new Thickness(5, 0, 5, 0) };
        }
    }
}
