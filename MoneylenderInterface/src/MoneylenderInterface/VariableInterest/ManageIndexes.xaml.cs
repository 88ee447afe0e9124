using System.Windows;

namespace MoneylenderInterface.VariableInterest
{
    /// <summary>
    /// Records ▸ Manage Rate Indexes: the indexes and the rates of the selected one (PrimeRateViewModel).
    /// </summary>
    public partial class ManageIndexes : Window
    {
        public ManageIndexes()
        {
            InitializeComponent();
        }
    }
}
