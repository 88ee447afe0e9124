/*
 * Dialog for a quick note: OK merges the picked time into the note's date, then closes with
 * DialogResult true; Close returns false without merging.
 */
using MoneylenderEntities3.Records;
using System.Windows;

namespace MoneylenderInterface.LoanRecords
{
    /// <summary>
    /// Interaction logic for QuickNoteDialog.xaml
    /// </summary>
    public partial class QuickNoteDialog : Window
    {
        public QuickNoteDialog()
        {
            InitializeComponent();
        }

        private void OkButton_Click(object sender, RoutedEventArgs e)
        {
            QuickNoteViewModel model = this.DataContext as QuickNoteViewModel;
            if (model != null)
            {
                // Keeps the note's day but takes the time from SelectedTime, so day D at 09:00
                // with 14:30 picked becomes day D at 14:30.
                model.Note.NoteDate = model.Note.NoteDate.Date.Add(model.SelectedTime.TimeOfDay);
            }

            DialogResult = true;
        }


        private void CloseButton_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }
    }
}
