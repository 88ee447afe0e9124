using System;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Tools {
    public partial class BulkAddLateFees : Window {

        public BulkAddLateFees () {
            InitializeComponent();
            Common.DefaultControlBinding(AmountTextBox, TextBox.TextProperty, false);  // This magic is required to get the focus to the box when the user tabs the control.
			this.DataContextChanged += BulkAddLateFees_DataContextChanged;
        }
		
		void BulkAddLateFees_DataContextChanged (object sender, DependencyPropertyChangedEventArgs e)
		{
			// Moves the close handler to the new view model so an old one cannot close this
			// window.
			if (e.OldValue!=null)
				((BulkAddLateFeesVM)e.OldValue).DialogResultEvent-= BulkAddLateFees_DialogResultEvent;
			if (e.NewValue!=null)
				((BulkAddLateFeesVM)e.NewValue).DialogResultEvent+= BulkAddLateFees_DialogResultEvent;;
		}
		
		void BulkAddLateFees_DialogResultEvent (object sender, EventArgs e)
		{
			// Closing is driven by the view model finishing the bulk add, not by a dialog result.
			this.Close();
		}
    }
}
