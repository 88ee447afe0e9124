using System.Windows.Controls;

namespace MoneylenderInterface.Interop.Metro2
{
    /// <summary>
    /// The Metro 2 step of the borrower wizard; bound to a BorrowerMetro2DataVM.
    /// </summary>
    public partial class BorrowerMetro2Data : Page
    {
        public BorrowerMetro2Data()
        {
            InitializeComponent();
        }
    }
}
