using System.Windows;

namespace MoneylenderInterface.Views.Wizards
{
    /// <summary>
    /// Hosts the borrower and lender wizards (a LenderWizardBase): its current page and its Back,
    /// Next and Finish commands. Finish runs the wizard's own finish, then closes with
    /// ShowDialog returning true.
    /// </summary>
    public partial class MainWizardWindow : Window
    {
        public MainWizardWindow()
        {
            InitializeComponent();
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            ((LenderWizardBase)DataContext).DoFinish.Execute(null);
            DialogResult = true;
        }
    }
}
