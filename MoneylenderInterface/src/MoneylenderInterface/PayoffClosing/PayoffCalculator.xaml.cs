using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace MoneylenderInterface.PayoffClosing
{
	/// <summary>
	/// Interaction logic for PayoffCalculator.xaml
	/// </summary>
	public partial class PayoffCalculator : Window
	{
		public PayoffCalculator()
		{
			InitializeComponent();

			// Each of these is bound one way by passing true, so these fields only display view
			// model values.
			Common.Bind(loanNumber,      TextBlock.TextProperty, true);
			Common.Bind(lenderName,      TextBlock.TextProperty, true);
			Common.Bind(customerName,    TextBlock.TextProperty, true);
			Common.Bind(borrowerName,    TextBlock.TextProperty, true);
			Common.Bind(softwareLicense, TextBlock.TextProperty, true);
			Common.Bind(compensation,    TextBlock.TextProperty, true);
			Common.Bind(deferredBalance, TextBlock.TextProperty, true);

			// The payoff date text box is bound with false, so the user can edit its value.
			Common.Bind(payoffDate, TextBox.TextProperty, false);
		}

		#region Responses

		/// <summary>
		/// Responds to the user releasing the Return key while in the 
		/// date entry control.
		/// </summary>
		/// <param name="Sender"></param>
		/// <param name="Args"></param>
		private void PayoffDate_KeyDown(object Sender, KeyEventArgs Args)
		{
			// The handler is wired to KeyUp, so it runs when Return is released, not when it is
			// pressed.
			if (Args.Key == Key.Return)
			{
				//
				// Update the view model directly because
				// the data binding does not get updated by the key press.
				//
				DatePicker dateField = Sender as DatePicker;

				// A typed date that does not parse leaves SelectedDate empty, and the view model
				// keeps its previous date.
				if (dateField.SelectedDate.HasValue)
				{
					(DataContext as PayoffCalculatorVM).TargetPayoffDate = dateField.SelectedDate.Value;
				}
			}
		}

		/// <summary>
		/// Handles the user pressing the Send Quote button.
		/// </summary>
		/// <param name="Sender"></param>
		/// <param name="Args"></param>
		private void SendQuote_Click(object Sender, RoutedEventArgs Args)
		{
			(DataContext as PayoffCalculatorVM).FollowUpAction = PayoffCalculatorVM.Actions.SendQuote;
			// Setting DialogResult closes the dialog, so FollowUpAction has to be set first for
			// the caller to read it.
			DialogResult = true;
		}

		/// <summary>
		/// Handles the user pressing the Payoff button.
		/// </summary>
		/// <param name="Sender"></param>
		/// <param name="Args"></param>
		private void Payoff_Click(object Sender, RoutedEventArgs Args)
		{
			(DataContext as PayoffCalculatorVM).FollowUpAction = PayoffCalculatorVM.Actions.Payoff;
			DialogResult = true;
		}

		/// <summary>
		/// Updates the view model with an updated balance based upon
		/// the current pay off date.
		/// </summary>
		/// <param name="Sender"></param>
		/// <param name="Args"></param>
		private void Update_Click(object Sender, RoutedEventArgs Args)
		{
			(DataContext as PayoffCalculatorVM).RecalculatePayoff();
		}

        #endregion
    }
}
