/*
 * Builds a column header row of labels and drag handles from the stored column names and a
 * semicolon-separated width string, then turns label clicks and finished drags into column-index
 * events. LoadHeader keeps the fixed first label and its resizer, and adds one label plus one
 * resizer per configured column. Each label's Tag is its column position, with 0 for the fixed
 * first label and 1 to n for the configured columns. SortSelected reports the clicked label's Tag.
 * ResizeComplete reports the finished resizer's Tag plus one.
 */
using System;
using System.Collections.Generic;
using System.Windows.Controls;
using System.Windows.Input;

namespace MoneylenderInterface.Controls
{
	/// <summary>
	/// Interaction logic for LoanListHeader.xaml
	/// </summary>
	public partial class LoanListHeader : UserControl
    {
        /// <summary>
        /// Exact property names mapped to fixed captions. A match here is returned as is, skipping
        /// prefix stripping and word splitting.
        /// </summary>
        private Dictionary<string, string> DescriptionOverrides = new Dictionary<string, string>() {
            {"BorrowerFormattedName" , "Borrower" },
            {"LenderCompany" , "Lender" },
            {"LoanLateStatus" , "Status" }
        };
        /// <summary>
        /// Only the first matching prefix is removed, so "LoanAmount" becomes "Amount" and the loop
        /// stops.
        /// </summary>
        private static string[] PrefixTerms = new string[] { "Loan", "Borrower", "Lender" };

        /// <summary>
        /// Index is the column position carried in a label's Tag.
        /// </summary>
        public delegate void ColumnIndexHandler(int Index);
        public event ColumnIndexHandler ResizeComplete;
        public event ColumnIndexHandler SortSelected;

        /// <summary>
        /// Lower bound applied to widths read from settings; the Resizer drag clamps to its own
        /// literal 20.
        /// </summary>
        public const double MinColumnWidth = 20;

        public LoanListHeader()
        {
            InitializeComponent();

            FirstColumnResizer.ResizeComplete += ResizeColumnComplete;

            // Tag 0 makes a click on the fixed first label report sort column 0.
            FirstColumnLabel.Tag = 0;
            FirstColumnLabel.MouseDown += SortButton_MouseDown;
        }

        public void LoadHeader()
        {
            //remove all the controls but the first two as they are set as resources
            int FixedCols = 2;
            // Children past the second (the first label and its resizer) are rebuilt on every
            // call, so calling this again does not duplicate columns.
            if (HeaderPanel.Children.Count > FixedCols)
            {
                HeaderPanel.Children.RemoveRange(FixedCols, HeaderPanel.Children.Count - FixedCols);
            }

            string[] Cols = Common.Settings.Columns;
            // Split always returns at least one element, so an empty setting gives one empty
            // entry, which fails to parse and falls back to 100.
            string[] ColWidths = Common.Settings.ColumnWidths.Split(';');

            if (ColWidths.Length > 0)
            {
                double ResizeWidth = 100;
                // TryParse leaves 0 in the out value on failure, so the default must be restored.
                if (!double.TryParse(ColWidths[0], out ResizeWidth))
                    ResizeWidth = 100;

                if (ResizeWidth < MinColumnWidth)
                    ResizeWidth = MinColumnWidth;

                FirstColumnLabel.Width = ResizeWidth;
            }


            for (int i = 0; i < Cols.Length; i++)
            {
                double ColWidth = 100;
                // Entry 0 belongs to the fixed first column, so column i reads entry i + 1. With
                // "120;80;15" and two columns, the widths are 120, 80 and 15, and 15 is raised to
                // 20. Columns past the end of the list keep 100.
                if (ColWidths.Length > (i + 1) && !double.TryParse(ColWidths[i + 1], out ColWidth))
                    ColWidth = 100;

                if (ColWidth < MinColumnWidth)
                    ColWidth = MinColumnWidth;

                // Tag = i + 1 numbers configured columns after the fixed one, and
                // SortButton_MouseDown reports that number.
                Label NewHeaderLabel
                    = new Label()
                    {
                        Content = new TextBlock()
                        {
                            Text = DescriptionLookup(Cols[i]),
                            TextAlignment = System.Windows.TextAlignment.Center,
                            VerticalAlignment = System.Windows.VerticalAlignment.Bottom,
                            TextWrapping = System.Windows.TextWrapping.Wrap
                        },
                        Width = ColWidth,
                        VerticalAlignment = System.Windows.VerticalAlignment.Stretch,
                        VerticalContentAlignment = System.Windows.VerticalAlignment.Bottom,
                        HorizontalContentAlignment = System.Windows.HorizontalAlignment.Stretch,
                        Tag = i + 1
                    };
                NewHeaderLabel.MouseDown += SortButton_MouseDown;
                HeaderPanel.Children.Add(NewHeaderLabel);

                Resizer NewResizeControl = new Resizer();
                // Tag i plus the +1 in ResizeColumnComplete makes this resizer report i + 1, the
                // same number as the label on its left.
                NewResizeControl.Tag = i;
                NewResizeControl.ResizeComplete += ResizeColumnComplete;
                HeaderPanel.Children.Add(NewResizeControl);
            }
        }

        /// <summary>
        /// Turns a property name into a caption. For example, "LoanOriginalAmount" loses "Loan" and
        /// becomes "Original Amount", while "CustomFieldName" becomes "Custom Field Name" and then
        /// "Field Name".
        /// </summary>
        private string DescriptionLookup(string Name)
        {
            if (DescriptionOverrides.ContainsKey(Name))
                return DescriptionOverrides[Name];

            foreach (string Term in PrefixTerms)
            {
                if (Name.StartsWith(Term))
                {
                    Name = Name.Substring(Term.Length);
                    break;
                }
            }

            // Starting at 1 avoids a leading space. The extra i++ steps over the inserted space,
            // so "ABC" becomes "A B C" rather than looping on the same capital.
            for (int i = 1; i < Name.Length; i++)
            {
                if (Name[i] >= 'A' && Name[i] <= 'Z')
                {
                    Name = Name.Substring(0, i) + " " + Name.Substring(i);
                    i++;
                }
            }

            // This check runs after word splitting, so Substring(6) leaves a leading space, which
            // Trim removes.
            if (Name.StartsWith("Custom"))
                Name = Name.Substring(6).Trim();

            return Name;
        }

        void ResizeColumnComplete(object sender, EventArgs e)
        {
            Resizer Res = sender as Resizer;
            if (Res == null)
                return;

            // Tag is the zero-based configured column; adding one below matches the label
            // numbering used for sorting.
            int Index = Convert.ToInt32(Res.Tag);

            ResizeComplete?.Invoke(Index + 1);
        }

        private void SortButton_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Both kinds of header label get an int Tag before this handler is attached, so the
            // Tag is read directly as the column index.
            SortSelected?.Invoke((int)(sender as Label).Tag);
        }
    }
}
