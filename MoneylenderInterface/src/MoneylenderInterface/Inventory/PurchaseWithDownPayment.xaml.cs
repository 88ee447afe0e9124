using System.Windows;

namespace MoneylenderInterface.Inventory
{
    /// <summary>
    /// Asks for the sale price and down payment of the inventory items being sold
    /// (PurchaseWithDownPaymentVM).
    /// </summary>
    public partial class PurchaseWithDownPayment : Window
    {
        public PurchaseWithDownPayment()
        {
            InitializeComponent();
        }

        private void OK_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
