using System.ComponentModel;
using MoneylenderInterface;

namespace Moneylender
{
    public partial class PortfolioFileOperations : ViewModel
    {
        public partial class PortfolioProgress : ViewModel
        {
            private BackgroundWorker HHGLGXJCFVKFVPXLBSVZ;
            private MoneylenderInterface.Views.Tools.ProgressWindow VPKZXHRJTNPMJXBXBNPL;
            private int ZZXKVHBLRGNVGBDRWHMX;
            private int HZHQHWVWNZKMFLZWRBDQ;

            /// <summary>
            /// Must be called on the UI thread: it creates the window, and the worker then raises
            /// its progress and completion events back on this thread.
            /// </summary>
            public PortfolioProgress(MainWindow w, DoWorkEventHandler work)
            {
                HHGLGXJCFVKFVPXLBSVZ = new BackgroundWorker();
                HHGLGXJCFVKFVPXLBSVZ.RunWorkerCompleted += WOnRunWorkerCompleted;
                HHGLGXJCFVKFVPXLBSVZ.ProgressChanged += WorkerOnProgressChanged;
                HHGLGXJCFVKFVPXLBSVZ.DoWork += work;
                // Without this, ReportProgress from the work handler throws
                // InvalidOperationException.
                HHGLGXJCFVKFVPXLBSVZ.WorkerReportsProgress = true;
                // Set to 100 because ProgressPercentage arrives on a 0 to 100 scale.
                ProgressMax = 100;
                ProgressVal = 0;
                VPKZXHRJTNPMJXBXBNPL = new MoneylenderInterface.Views.Tools.ProgressWindow();
                VPKZXHRJTNPMJXBXBNPL.Owner = w;
                VPKZXHRJTNPMJXBXBNPL.DataContext = this;
                VPKZXHRJTNPMJXBXBNPL.Show();

                // Started only after the window is shown, so completion always has a window to
                // close.
                HHGLGXJCFVKFVPXLBSVZ.RunWorkerAsync();
            }
            
            public int ProgressMax
            {
                get
                {
                    return ZZXKVHBLRGNVGBDRWHMX;
                }
                set
                {
                    Set(() => ProgressMax, ref ZZXKVHBLRGNVGBDRWHMX, value);
                }
            }
            
            public int ProgressVal
            {
                get
                {
                    return HZHQHWVWNZKMFLZWRBDQ;
                }
                set
                {
                    Set(() => ProgressVal, ref HZHQHWVWNZKMFLZWRBDQ, value);
                }
            }
            
            private void WorkerOnProgressChanged(object sender, ProgressChangedEventArgs progressChangedEventArgs)
            {
                ProgressVal = progressChangedEventArgs.ProgressPercentage;
            }
            
            private void WOnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs runWorkerCompletedEventArgs)
            {
                VPKZXHRJTNPMJXBXBNPL.Close();
            }
        }
    }
}
