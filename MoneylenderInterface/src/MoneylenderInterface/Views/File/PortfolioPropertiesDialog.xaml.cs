using System.Windows;

namespace MoneylenderInterface.Views.File
{
    /// <inheritdoc />
    /// <summary>
    /// This dialog shows various stats and information on the current Moneylender portfolio.
    /// </summary>
    public partial class PortfolioPropertiesDialog
    {
        /// <summary>
        /// Dialog template constructor.
        /// </summary>
        public PortfolioPropertiesDialog() =>
            InitializeComponent();
    }
}
