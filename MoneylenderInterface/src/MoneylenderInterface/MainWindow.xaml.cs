using System.Windows;
using MoneylenderEntities3;
using MoneylenderInterface.Controls;

namespace MoneylenderInterface
{
    /// <summary>
    /// The main window: the menus, the loan list under its column header, and the loan details panel.
    /// Its DataContext is the main view model, which reaches it through MainVM.mainView.
    /// </summary>
    public partial class MainWindow : Window
    {
        public MainWindow()
        {
            InitializeComponent();
            DataContextChanged += (sender, e) => BackupStatus.DataContext = (DataContext as MainVM)?.BackupNotifier;
            ListColumns.SortSelected += index => (DataContext as MainVM)?.ListVM?.ReverseLoanOrder(index);
            ListColumns.ResizeComplete += index => LoanList.RefreshTheme();
            ListColumns.LoadHeader();
        }

        /// <summary>
        /// Where the loan rows are drawn.
        /// </summary>
        public LoanListBox NyxDrawingArea => LoanList;

        public PortfolioConnectionStates FileConnectionState => (DataContext as MainVM)?.data?.ConnectionState ?? PortfolioConnectionStates.NotOpen;
    }
}
