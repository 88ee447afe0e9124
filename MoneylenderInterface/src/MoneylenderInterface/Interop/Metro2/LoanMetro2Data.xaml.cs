using System.Windows.Controls;

namespace MoneylenderInterface.Interop.Metro2
{
    /// <summary>
    /// A loan's Metro 2 fields, edited on a LoanMetro2DataVM.
    /// </summary>
    public partial class LoanMetro2Data : UserControl
    {
        public LoanMetro2Data()
        {
            InitializeComponent();
        }
    }
}
