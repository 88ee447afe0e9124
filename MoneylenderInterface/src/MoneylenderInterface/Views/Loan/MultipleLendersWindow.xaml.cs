using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Views.Loan
{
    /// <summary>
    /// This window is used for increasing or decreasing the amount of Lenders on a Loan. This also
    /// updates the percentages, either distributing them across the new amount or simply putting
    /// a value of zero on the added ones or removing any that were removed.
    /// </summary>
    public partial class MultipleLendersWindow
    {
        /// <summary>
        /// Simple constructor.
        /// </summary>
        public MultipleLendersWindow()
        {
            // Only loads the XAML; any change to the lender count and percentages happens outside
            // this constructor.
            InitializeComponent();
        }
    }
}
