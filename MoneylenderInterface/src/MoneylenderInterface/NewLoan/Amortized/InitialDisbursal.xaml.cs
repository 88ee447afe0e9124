/*
 * A page where the first disbursal of an amortized loan is entered. It applies currency formatting
 * to the payment and disbursal amount boxes and percent formatting to the interest rate box. Its
 * selection handlers show or hide the schedule panels to match the chosen schedule type and end
 * type. They also stop the end date from falling before the disbursal date.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media.Animation;
using Evlatia.Scheduling;

namespace MoneylenderInterface.NewLoan.Amortized;

public partial class InitialDisbursal : Page
{
	public InitialDisbursal()
	{
		InitializeComponent();
		Common.FormatAsCurrency(paymentAmountTextBox, TextBox.TextProperty, fallbackToStyle: false);
		Common.FormatAsCurrency(disbursalAmountTextBox, TextBox.TextProperty, fallbackToStyle: false);
		Common.FormatAsPercent(interestRateTextBox, TextBox.TextProperty, fallbackToStyle: false);
	}

	private void ScheduleTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		// SelectionChanged can fire while InitializeComponent is still building the page, before
		// schedulePanel has been assigned, so a null panel is skipped.
		if (!(schedulePanel == null))
		{
			// The cast requires the selected item to be a ScheduleTypes value, and Unknown hides
			// the schedule panel.
			schedulePanel.Visibility = (((ScheduleTypes)scheduleTypeComboBox.SelectedItem == ScheduleTypes.Unknown) ? Visibility.Collapsed : Visibility.Visible);
		}
	}

	private void ScheduleEndTypeComboBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		if (!(endAmountPanel == null) && !(endDatePanel == null))
		{
			ScheduleEndTypes scheduleEndTypes = (ScheduleEndTypes)scheduleEndTypeComboBox.SelectedItem;
			// NoEnd shows the end amount panel and EndingDate shows the end date panel, while any
			// other end type hides both.
			endAmountPanel.Visibility = ((scheduleEndTypes == ScheduleEndTypes.NoEnd) ? Visibility.Visible : Visibility.Collapsed);
			endDatePanel.Visibility = ((scheduleEndTypes == ScheduleEndTypes.EndingDate) ? Visibility.Visible : Visibility.Collapsed);
		}
	}

	private void DisbursalDatePicker_SelectedDateChanged(object sender, SelectionChangedEventArgs e)
	{
		if (!(endDatePicker == null) && !(disbursalDatePicker == null))
		{
			DateTime? selectedDate = endDatePicker.SelectedDate;
			DateTime? selectedDate2 = disbursalDatePicker.SelectedDate;
			// Both dates must be set; an end date earlier than the disbursal date is moved up to
			// equal it, and a later or equal end date is left alone.
			if (selectedDate.HasValue && selectedDate2.HasValue && selectedDate < selectedDate2)
			{
				endDatePicker.SelectedDate = disbursalDatePicker.SelectedDate;
			}
		}
	}
}
