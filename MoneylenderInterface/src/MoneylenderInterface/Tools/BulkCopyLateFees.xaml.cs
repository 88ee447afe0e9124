/*
 * Closes the window when its view model reports that it is done. Whenever the data context
 * changes, the handler moves the DoneEvent subscription from the old BulkCopyLateFeesVM to the new
 * one, so Close runs after a copy completes.
 */
using System;
using System.Windows;

namespace MoneylenderInterface.Tools
{
    /// <summary>
    /// BulkCopyLateFees.xaml の相互作用ロジック
    /// </summary>
    public partial class BulkCopyLateFees : Window
    {
        public BulkCopyLateFees()
        {
            InitializeComponent();
            this.DataContextChanged += BulkCopyLateFees_DataContextChanged;
        }

        private void BulkCopyLateFees_DataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            // Unhooking the previous view model stops it from closing this window once it is no
            // longer the data context.
            if (e.OldValue is BulkCopyLateFeesVM oldVM)
                oldVM.DoneEvent -= Ovm_DoneEvent;
            if (e.NewValue is BulkCopyLateFeesVM newVM)
                newVM.DoneEvent += Ovm_DoneEvent;
        }

        private void Ovm_DoneEvent(object sender, EventArgs e)
        {
            Close();
        }
    }
}
