using System.Windows.Controls;

namespace MoneylenderInterface.Interop.AchDisbursement
{
    /// <summary>
    /// A page of the ACH disbursement wizard (AchDisbursementVM).
    /// </summary>
    public partial class AchOdfiProperties : Page
    {
        public AchOdfiProperties()
        {
            InitializeComponent();
        }
    }
}
