using System.Windows.Controls;

namespace MoneylenderInterface.NewLoan.Revolving
{
    /// <summary>
    /// Payments page of the new-loan wizards; its fields bind to the wizard's view model.
    /// </summary>
    public partial class LinePayments : Page
    {
        public LinePayments()
        {
            InitializeComponent();
        }
    }
}
