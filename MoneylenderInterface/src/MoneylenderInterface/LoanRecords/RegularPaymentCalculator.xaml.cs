/*
 * A dialog that shows several candidate regular payment amounts from a
 * RegularPaymentCalculatorModel, which must be set as its DataContext. It lets the user pick one
 * of them. The constructor sets up currency formatting on the text runs that display the amounts.
 * Each Use…_Click handler copies one model amount into SelectedAmount, sets IsAmountSelected, and
 * closes the dialog with DialogResult true. The caller then reads the choice back from the same
 * model.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;

namespace MoneylenderInterface.LoanRecords;

public partial class RegularPaymentCalculator : Window
{
	public RegularPaymentCalculator()
	{
		InitializeComponent();
		// This runs after InitializeComponent because the named runs are only assigned once the
		// XAML has loaded.
		Common.FormatAsCurrency(amortizedRun, Run.TextProperty, fallbackToStyle: true);
		Common.FormatAsCurrency(interestRun, Run.TextProperty, fallbackToStyle: true);
		Common.FormatAsCurrency(advancedRun, Run.TextProperty, fallbackToStyle: true);
		Common.FormatAsCurrency(recursiveCalculationRun, Run.TextProperty, fallbackToStyle: true);
		Common.FormatAsCurrency(amortizedBalanceRun, Run.TextProperty, fallbackToStyle: true);
		Common.FormatAsCurrency(amortizedInterestRun, Run.TextProperty, fallbackToStyle: true);
		Common.FormatAsCurrency(balanceRun, Run.TextProperty, fallbackToStyle: true);
		Common.FormatAsCurrency(amortizedRegularRun, Run.TextProperty, fallbackToStyle: true);
	}

	private void UseAmortized_Click(object sender, RoutedEventArgs e)
	{
		// If the DataContext is not the model, the model is not updated, but the dialog still
		// closes with a true result.
		if (base.DataContext is RegularPaymentCalculatorModel model)
		{
			model.IsAmountSelected = true;
			model.SelectedAmount = model.Amortized;
		}
		// Setting DialogResult on a window opened with ShowDialog closes it and becomes the return
		// value of ShowDialog.
		base.DialogResult = true;
	}

	private void UseInterest_Click(object sender, RoutedEventArgs e)
	{
		if (base.DataContext is RegularPaymentCalculatorModel model)
		{
			model.IsAmountSelected = true;
			model.SelectedAmount = model.Interest;
		}
		base.DialogResult = true;
	}

	private void UseAmortizedRegular_Click(object sender, RoutedEventArgs e)
	{
		if (base.DataContext is RegularPaymentCalculatorModel model)
		{
			model.IsAmountSelected = true;
			// AmortizedRegular is only filled by Calculate when HasAmortized was set, so this
			// button's value depends on that branch having run.
			model.SelectedAmount = model.AmortizedRegular;
		}
		base.DialogResult = true;
	}

	private void UseAmortizedInterest_Click(object sender, RoutedEventArgs e)
	{
		if (base.DataContext is RegularPaymentCalculatorModel model)
		{
			model.IsAmountSelected = true;
			model.SelectedAmount = model.AmortizedInterest;
		}
		base.DialogResult = true;
	}

	private void UseAdvanced_Click(object sender, RoutedEventArgs e)
	{
		if (base.DataContext is RegularPaymentCalculatorModel model)
		{
			model.IsAmountSelected = true;
			model.SelectedAmount = model.Advanced;
		}
		base.DialogResult = true;
	}

	private void UseRecursiveCalculation_Click(object sender, RoutedEventArgs e)
	{
		if (base.DataContext is RegularPaymentCalculatorModel model)
		{
			model.IsAmountSelected = true;
			// Calculate does not set RecursiveCalculation, so this passes on whatever value the
			// model held when the dialog opened.
			model.SelectedAmount = model.RecursiveCalculation;
		}
		base.DialogResult = true;
	}
}
