using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.PayoffClosing
{
    /// <summary>
    /// Hosts the closing wizard's pages over a LoanClosingVM; Finish accepts the closing, which the
    /// caller then saves.
    /// </summary>
    public partial class LoanClosingWindow : Window
    {
        public LoanClosingWindow()
        {
            InitializeComponent();
            DataContextChanged += (sender, args) =>
            {
                if (args.NewValue is LoanClosingVM vm)
                {
                    vm.PropertyChanged += Step_Changed;
                    ShowStep(vm);
                }
            };
        }

        private void Step_Changed(object sender, PropertyChangedEventArgs args)
        {
            if (args.PropertyName == nameof(LoanClosingVM.CurrentStep))
                ShowStep((LoanClosingVM)sender);
        }

        private void ShowStep(LoanClosingVM vm)
        {
            Page page;
            switch (vm.CurrentStep)
            {
                case LoanClosingVM.ClosingSteps.BalanceSurplus: page = new ClosingBalanceSurplus(); break;
                case LoanClosingVM.ClosingSteps.EscrowShortage: page = new ClosingEscrowShortage(); break;
                case LoanClosingVM.ClosingSteps.EscrowSurplus: page = new ClosingEscrowSurplus(); break;
                case LoanClosingVM.ClosingSteps.Overview: page = new ClosingOverview(); break;
                case LoanClosingVM.ClosingSteps.Complete: page = new ClosingComplete(); break;
                default: page = new ClosingDate(); break;
            }
            page.DataContext = vm;
            StepFrame.Content = page;
        }

        private void Back_Click(object sender, RoutedEventArgs e)
        {
            ((LoanClosingVM)DataContext).PreviousStep();
        }

        private void Next_Click(object sender, RoutedEventArgs e)
        {
            ((LoanClosingVM)DataContext).NextStep();
        }

        private void Finish_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
