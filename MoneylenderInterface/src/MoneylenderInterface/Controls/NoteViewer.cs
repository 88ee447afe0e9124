using System.Linq;
using System.Windows.Controls;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.Controls
{
    /// <summary>
    /// The open portfolio's quick notes, newest first, by date and title.
    /// </summary>
    public class NoteViewer : ListBox
    {
        public NoteViewer()
        {
            DisplayMemberPath = nameof(QuickNote.Title);
        }

        /// <summary>
        /// Reads the notes of the portfolio open in the main view model again.
        /// </summary>
        public void UpdateImageList()
        {
            var portfolio = (DataContext as MainVM)?.data;
            ItemsSource = portfolio == null ? null : portfolio.Read<QuickNote>().OrderByDescending(note => note.NoteDate).ToList();
        }
    }
}
