/*
 * View model for exporting a chosen lender's loans as a Metro 2 file, plus the window class that
 * hosts it. The caller passes a portfolio access object, and the report period starts as the
 * previous calendar month. Picking a lender through the lender-management dialog stores it and
 * builds a text preview. Export then asks for a file path and writes the file. The preview and the
 * export build the same records from iPA, the selected lender and the two period dates, and differ
 * only in the flag passed to GenerateM2Records.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.ViewModels.OtherRecords;
using MoneylenderInterface.Views.OtherRecords;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Interop.Metro2
{
    public class ExportMetro2VM : NotifyBase
    {
        IPortfolioAccess iPA;
        /// <summary>
        /// Leaves iPA null and both dates at their default, so it only suits cases where no command
        /// runs.
        /// </summary>
        public ExportMetro2VM() { }

        public ExportMetro2VM(IPortfolioAccess iPA)
        {
            this.iPA = iPA;
            // Takes the first day of the month before today. If today is any day in March,
            // ReportStart is the 1st of February and ReportEnd is the last day of February.
            ReportStart = new DateTime(DateTime.Today.AddMonths(-1).Year, DateTime.Today.AddMonths(-1).Month, 1);
            ReportEnd = ReportStart.AddMonths(1).AddDays(-1);
        }

        private RelayCommand _doSomething = null;
        public RelayCommand DoSomething
        {
            get
            {
                if (_doSomething == null)
                {
                    // Built once on first read, so bindings share one command instance.
                    _doSomething = new RelayCommand((ss) => DoSomethingEx(ss));
                }
                return _doSomething;
            }
        }
        void DoSomethingEx(object ss)
        {
            // The command parameter selects the action: "Lender" or "Export". Any other string
            // does nothing.
            switch ((string)ss)
            {
                case "Lender":
                    DoLender();
                    break;
                case "Export":
                    DoExport();
                    break;
            }
        }
        private void DoLender()
        {
            ManageLendersVM vm = new ManageLendersVM(iPA);
            vm.IsSelecting = true;
            ManageLendersWindow window = new ManageLendersWindow();
            window.DataContext = vm;
            window.Owner = Application.Current.MainWindow;

            bool? showDialogResult = window.ShowDialog();

            // The lender is only replaced when the dialog is confirmed and a lender was picked.
            // Cancelling keeps the previous selection and preview.
            if (showDialogResult == true)
            {
                if (vm.SelectedLender != null)
                {
                    SelectedLender = vm.SelectedLender;
                    // The preview is rebuilt only here. Changing ReportStart or ReportEnd later
                    // does not refresh it.
                    GeneratePreview();
                }
            }
        }
        private void DoExport()
        {
            if (SelectedLender == null)
            {
                // Without a lender, export returns silently without showing the save dialog.
                return;
            }
            Microsoft.Win32.SaveFileDialog dialog = new Microsoft.Win32.SaveFileDialog();
            dialog.Filter = "Metro 2 File (*.m2)|*.m2";
            dialog.FilterIndex = 0;
            dialog.AddExtension = true;
            dialog.OverwritePrompt = true;
            dialog.FileName = "Loan Data " + DateTime.Today.ToString("yyyyMMdd") + ".m2";
            bool? showDialogResult = dialog.ShowDialog();
            if (showDialogResult == true)
                Export(dialog.FileName);
        }

        /// <summary>
        /// Writes the chosen lender's Metro 2 file for the reporting period, saving what the report
        /// changes on the loans.
        /// </summary>
        public void Export(string fileName)
        {
            {
                Metro2Export m2 = new Metro2Export();
                List<string> m2Skipped;
                List<Metro2Record> m2Records = m2.GenerateM2Records(iPA, SelectedLender, ReportStart, ReportEnd, true, out m2Skipped);
                // WriteAllText replaces any existing file, after the dialog's overwrite prompt has
                // been accepted.
                File.WriteAllText(fileName, m2.GenerateM2FileContents(m2Records, SelectedLender));

                // Only the number of skipped loans is reported here. The preview lists their
                // identifiers.
                Common.ShowMessage("Metro2 file created. " + (m2Skipped.Count > 0 ? m2Skipped.Count.ToString() + " records were skipped." : ""));
            }
        }
        private void GeneratePreview()
        {
            if (SelectedLender == null)
            {
                return;
            }
            Metro2Export m2 = new Metro2Export();
            List<string> m2Skipped;
            // Passing false here, instead of the true that Export uses, is the only difference
            // from Export's record generation.
            List<Metro2Record> m2Records = m2.GenerateM2Records(iPA, SelectedLender, ReportStart, ReportEnd, false, out m2Skipped);
            string output = m2.GenerateM2FileContents(m2Records, SelectedLender);

            if (m2Skipped.Count > 0)
            {
                // Puts the skipped count and the comma-separated skipped loans ahead of the file
                // text, separated by a blank line.
                output = m2Skipped.Count.ToString() + " record(s) were skipped because their data was incomplete. Skipped loans: " + string.Join(", ", m2Skipped) + "\r\n\r\n" + output;
            }

            Preview = output;
        }

        List<Metro2Record> _report = null;

        public List<Metro2Record> Report
        {
            get { return _report; }
            set { SetProperty(() => Report, ref _report, value); }
        }

        Lender _selectedLender;
        public Lender SelectedLender
        {
            get { return _selectedLender; }
            set { SetProperty(() => SelectedLender, ref _selectedLender, value); }
        }

        string _preview;
        public string Preview
        {
            get { return _preview; }
            set { SetProperty(() => Preview, ref _preview, value); }
        }

        DateTime _reportStart;
        public DateTime ReportStart
        {
            get { return _reportStart; }
            set { SetProperty(() => ReportStart, ref _reportStart, value); }
        }

        DateTime _reportEnd;
        public DateTime ReportEnd
        {
            get { return _reportEnd; }
            set { SetProperty(() => ReportEnd, ref _reportEnd, value); }
        }

    }

    /// <summary>
    /// Interaction logic for ExportMetro2.xaml
    /// </summary>
    public partial class ExportMetro2 : Window
    {
        public ExportMetro2()
        {
            InitializeComponent();
        }
    }
}
