using System;
using System.Windows;

namespace MoneylenderInterface.Interop.AutoPay
{
    /// <summary>
    /// A loan's AutoPay: shows the page its AutoPayWindowVM chose; closing lets the view model's
    /// connection to the AutoPay server go.
    /// </summary>
    public partial class AutoPayWindow : Window
    {
        public AutoPayWindow()
        {
            InitializeComponent();
            Closed += (sender, e) => (DataContext as IDisposable)?.Dispose();
        }
    }
}
