/*
 * Code-behind that copies the template list's multi-selection into the dialog's view model, since
 * SelectedItems is not bound.
 */
using MoneylenderEntities3.Records;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;

namespace MoneylenderInterface.Templates
{
    /// <summary>
    /// Interaction logic for ManageTemplatesDialog.xaml
    /// </summary>
    public partial class ManageTemplatesDialog : Window
    {
        public ManageTemplatesDialog()
        {
            InitializeComponent();
        }

        private void listTemplates_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            ManageTemplatesVM vm = this.DataContext as ManageTemplatesVM;

            // Without a ManageTemplatesVM data context, the selection is ignored.
            if (vm == null)
            {
                return;
            }

            // A new list replaces the old one on each change, so clearing the selection sets an
            // empty list. An item that is not a Template is added as null.
            List<Template> selectedTemplates = new List<Template>();

            foreach (var item in (sender as ListView).SelectedItems)
            {
                selectedTemplates.Add(item as MoneylenderEntities3.Records.Template);
            }

            vm.SelectedTemplates = selectedTemplates;
        }
    }
}
