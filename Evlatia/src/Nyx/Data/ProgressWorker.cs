using System.ComponentModel;

namespace Nyx.Data
{
    /// <summary>
    /// Runs work in the background and keeps the percentage it reports as Progress, for a progress
    /// bar to follow.
    /// </summary>
    public class ProgressWorker : BackgroundWorker, INotifyPropertyChanged
    {
        private int progress;

        public ProgressWorker(DoWorkEventHandler work)
        {
            WorkerReportsProgress = true;
            DoWork += work;
            ProgressChanged += (sender, e) => Progress = e.ProgressPercentage;
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public int Progress
        {
            get { return progress; }
            private set
            {
                progress = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(Progress)));
            }
        }

        public void Start()
        {
            RunWorkerAsync();
        }
    }
}
