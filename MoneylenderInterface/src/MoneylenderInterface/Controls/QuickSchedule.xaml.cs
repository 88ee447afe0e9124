/*
 * Code-behind for a schedule entry control. It shows or hides the frequency, payment-count and
 * end-date inputs to match the selected schedule type and end type. After each edit it raises
 * ScheduleChanged so a parent can re-read the schedule. Each handler returns early while the
 * controls it touches are still null, as they can be while InitializeComponent is still building
 * the XAML, and in that case no event is raised.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Linq.Expressions;
using System.Windows.Controls.Primitives;
using MoneylenderInterface;
using Evlatia.Scheduling;

namespace MoneylenderInterface.Controls
{
    public partial class QuickSchedule : UserControl
    {
        /// <summary>
        /// Raised with empty EventArgs after any field changes; subscribers must read the control's
        /// values themselves.
        /// </summary>
        public event EventHandler ScheduleChanged;

        public QuickSchedule()
        {
            this.InitializeComponent();
        }

        private void TypeFrequencyOriginalblurb_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (this.frequency == null) { return; }
            // The frequency input is hidden only for ScheduleTypes.None and is shown for every
            // other schedule type.
            this.frequency.Visibility = (ScheduleTypes)this.TypeFrequencyOriginalblurb.SelectedItem == ScheduleTypes.None ? Visibility.Collapsed : Visibility.Visible;
            if (ScheduleChanged != null) { ScheduleChanged(this, new EventArgs()); }
        }

        private void End_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (this.numberOfPayments == null || this.endDate == null) { return; }
            var selection = (ScheduleEndTypes)this.End.SelectedItem;
            // At most one end input is visible: OccurrenceCount shows the payment count,
            // EndingDate shows the end date, and any other end type hides both.
            this.numberOfPayments.Visibility = selection == ScheduleEndTypes.OccurrenceCount ? Visibility.Visible : Visibility.Collapsed;
            this.endDate.Visibility = selection == ScheduleEndTypes.EndingDate ? Visibility.Visible : Visibility.Collapsed;
            if (ScheduleChanged != null) { ScheduleChanged(this, new EventArgs()); }
        }

        private void EndDate_SelectionChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (this.safeEndDate == null || this.EndDate == null) { return; }
            DateTime? DT1 = this.safeEndDate.SelectedDate;
            DateTime? DT2 = this.EndDate.SelectedDate;
            // If safeEndDate is later than EndDate, it is moved back to EndDate; when either date
            // is unset, no change is made.
            if (DT1 != null && DT2 != null && DT1 > DT2)
            {
                this.safeEndDate.SelectedDate = this.EndDate.SelectedDate;
            }
            if (ScheduleChanged != null) { ScheduleChanged(this, new EventArgs()); }
        }

        private void CalendarDatePicker_SelectedDateChanged_1(object sender, SelectionChangedEventArgs e)
        {
            if (ScheduleChanged != null) { ScheduleChanged(this, new EventArgs()); }
        }

        private void TextBox_TextChanged_1(object sender, TextChangedEventArgs e)
        {
            if (ScheduleChanged != null) { ScheduleChanged(this, new EventArgs()); }
        }
    }
}
