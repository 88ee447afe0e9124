using System;
using System.Linq;
using MoneylenderEntities3.Records;
using MoneylenderInterface.LoanRecords;
using MoneylenderInterface.Views.Servicing;
using MoneylenderInterface.Views.Tools;

namespace MoneylenderInterface
{
    /// <summary>
    /// The portfolio's quick note reminders (ManageQuickNotes), its custom field data, and the loan
    /// picker that finds a loan for the list.
    /// </summary>
    public partial class MainVM
    {
        private RelayCommand quickNoteCommand;

        /// <summary>
        /// The windows that show the portfolio's data ("QuickNotes", "CustomFieldData").
        /// </summary>
        public LikeMVVM ViewMenuChoice => _viewMenuChoice ?? (_viewMenuChoice = new LikeMVVM(choice =>
        {
            if (data == null)
                return;
            switch ((string)choice)
            {
                case "QuickNotes":
                    LoadQuickNotes();
                    Common.ShowDialog(() => new ManageQuickNotes(), this, mainView);
                    break;
                case "CustomFieldData":
                    Common.ShowDialog(() => new CustomFieldDataAggregatorWindow(), new CustomFieldDataAggregatorVM(data), mainView);
                    break;
            }
        }));

        /// <summary>
        /// The loan picker: the loan found there becomes the list's selection.
        /// </summary>
        public LikeMVVM SearchCommand => _searchCommand ?? (_searchCommand = new LikeMVVM(choice =>
        {
            if (data == null)
                return;
            var picker = new LoanPickerVM(data);
            _isSearching = true;
            bool? picked = Common.ShowDialog(() => new LoanPicker(), picker, mainView);
            _isSearching = false;
            if (picked == true && picker.LoanSelected)
            {
                ShowOpen = ShowApplications = ShowClosed = true;
                SearchText = picker.SelectedLoan.Loan.AccountNumber;
            }
        }));

        /// <summary>
        /// The quick notes still to be followed up (reminders), newest first.
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<QuickNote> QuickNotes => _quickNotes;

        public QuickNote CurrentQuickNote
        {
            get => _currentQuickNote;
            set
            {
                Set(() => CurrentQuickNote, ref _currentQuickNote, value);
                OnPropertyChanged(() => IsQuickNoteChosen);
            }
        }

        public bool IsQuickNoteChosen => CurrentQuickNote != null;

        /// <summary>
        /// A new reminder is written on the loan selected in the list.
        /// </summary>
        public bool IsOneLoanChosen => ListVM?.SelectedLoans.Count == 1;

        public bool IsQuickNoteEditing { get => _isQuickNoteEditing; set => Set(() => IsQuickNoteEditing, ref _isQuickNoteEditing, value); }

        public RelayCommand QuickNoteCommand => quickNoteCommand ?? (quickNoteCommand = new RelayCommand(choice =>
        {
            switch ((string)choice)
            {
                case "NoteNew":
                    if (IsOneLoanChosen)
                        EditQuickNote(new QuickNote { LoanID = ListVM.SelectedLoans[0].LoanID, NoteDate = DateTime.Now, Reminder = true, Title = "", Text = "" });
                    break;
                case "NoteEdit":
                    if (IsQuickNoteChosen)
                    {
                        var copy = new QuickNote();
                        CurrentQuickNote.RetrieveExtraBinaryData(data);
                        Evlatia.Common.CopyProperties(CurrentQuickNote, copy);
                        EditQuickNote(copy);
                    }
                    break;
                case "NoteDelete":
                    if (IsQuickNoteChosen && Common.QueryUser("Permanently delete the quick note " + CurrentQuickNote.Title + "?", "Confirm Delete"))
                    {
                        data.clearBinary(CurrentQuickNote.QuicknoteID, MoneylenderEntities3.RecordID.Quicknote, "Text");
                        data.Delete(CurrentQuickNote);
                        LoadQuickNotes();
                    }
                    break;
            }
        }));

        private void LoadQuickNotes()
        {
            _quickNotes.Clear();
            foreach (QuickNote note in data.Matches<QuickNote>(note => note.Reminder).OrderByDescending(note => note.NoteDate))
                _quickNotes.Add(note);
            CurrentQuickNote = null;
        }

        /// <summary>
        /// The note goes through the QuickNoteDialog; accepted, it is saved with its full text. A
        /// reminder no longer marked leaves the list.
        /// </summary>
        private void EditQuickNote(QuickNote note)
        {
            IsQuickNoteEditing = true;
            bool? accepted = Common.ShowDialog(() => new QuickNoteDialog(), new QuickNoteVM { Note = note, SelectedTime = note.NoteDate }, mainView);
            IsQuickNoteEditing = false;
            if (accepted != true)
                return;
            note.sync_from_raw();
            data.Write(note);
            note.SaveExtraBinaryData(data);
            LoadQuickNotes();
        }
    }
}
