/*
 * Runs a caller-supplied work handler on a BackgroundWorker while showing a progress window owned
 * by the main window. The constructor wires the worker's events, binds the window to this object,
 * shows it and only then starts the work, so the window exists before any progress or completion
 * event arrives. Reported percentages feed ProgressVal, which the window reads through its data
 * context, and completion closes the window.
 */
using System.ComponentModel;
using MoneylenderInterface;

namespace Moneylender
{
    public partial class PortfolioFileOperations : ViewModel
    {
        public partial class PortfolioProgress : ViewModel
        {
            private BackgroundWorker fileOperationWorker;
            private MoneylenderInterface.Views.Tools.ProgressWindow portfolioProgressWindow;
            private int progressMaxValue;
            private int progressCurrentValue;

            public PortfolioProgress(MainWindow w, DoWorkEventHandler work)
            {
                fileOperationWorker = new BackgroundWorker();
                fileOperationWorker.RunWorkerCompleted += WOnRunWorkerCompleted;
                fileOperationWorker.ProgressChanged += WorkerOnProgressChanged;
                fileOperationWorker.DoWork += work;
                // This lets the work handler call ReportProgress; without it that call throws
                // InvalidOperationException.
                fileOperationWorker.WorkerReportsProgress = true;
                // A range of 0 to 100 matches the percentages the worker reports.
                ProgressMax = 100;
                ProgressVal = 0;
                portfolioProgressWindow = new MoneylenderInterface.Views.Tools.ProgressWindow();
                portfolioProgressWindow.Owner = w;
                portfolioProgressWindow.DataContext = this;
                portfolioProgressWindow.Show();

                fileOperationWorker.RunWorkerAsync();
            }
            
            public int ProgressMax
            {
                get
                {
                    return progressMaxValue;
                }
                set
                {
                    Set(() => ProgressMax, ref progressMaxValue, value);
                }
            }
            
            public int ProgressVal
            {
                get
                {
                    return progressCurrentValue;
                }
                set
                {
                    Set(() => ProgressVal, ref progressCurrentValue, value);
                }
            }
            
            private void WorkerOnProgressChanged(object sender, ProgressChangedEventArgs progressChangedEventArgs)
            {
                // A reported progress of 40 sets ProgressVal to 40 out of ProgressMax 100.
                ProgressVal = progressChangedEventArgs.ProgressPercentage;
            }
            
            private void WOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
            {
                // The window closes however the work ended, including by an exception or
                // cancellation.
                portfolioProgressWindow.Close();
            }
        }
    }
}
