/*
 * Backs a loan details panel's three lists: expenses, quick notes, and attachments grouped in
 * folders. Each list is rebuilt by an Update method that clears its observable collection,
 * optionally has fLoanPhase reload the records from db, and then refills the collection from the
 * phase's data model. Add and edit actions open a modal dialog on a record and, only when the
 * dialog returns true, write it through db and rebuild the list. Selection setters keep companion
 * flags (HasExpense, HasNote, HasAttachment, AttachmentFolderSelected) in step for binding.
 * Attachments are flattened into one list that reads as a tree, with a FolderDepth set on folder
 * rows and files inside folders.
 */
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.LoanRecords;
using Evlatia;
using MineDex;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Linq.Expressions;
using System.Windows;
using Attachment = MoneylenderInterface.Escrow.ViewModels.AttachmentVM;

namespace MoneylenderInterface.Controls
{
  public partial class LoanDetailsPanelVM : ViewModel
  {
    /// <summary>
    /// Filled in place by UpdateExpensesList; the setter only stores the field and raises no
    /// property-change notice.
    /// </summary>
    public ObservableCollection<LoanExpense> Expenses
    {
      get => fExpenses;
      set => fExpenses = value;
    }

    public List<LoanExpense> SelectedExpenses
    {
      get => fSelectedExpenses;
      set => fSelectedExpenses = value;
    }

    public LoanExpense SelectedExpense
    {
      get => fSelectedExpense;
      set
      {
        SetProperty(() => SelectedExpense, ref fSelectedExpense, value);
        // HasExpense is derived after the selection is stored, so a null selection turns it false.
        HasExpense = SelectedExpense != null;
      }
    }

    public bool HasExpense
    {
      get => fHasExpense;
      set => SetProperty(() => HasExpense, ref fHasExpense, value);
    }

    /// <summary>
    /// With reload false, the items fLoanPhase already holds are shown again without a database
    /// read.
    /// </summary>
    private void UpdateExpensesList(bool reload)
    {
      // Cleared first so repeated calls do not append duplicates.
      Expenses.Clear();
      if (reload)
        fLoanPhase.Expenses(db);
      foreach (LoanExpense item in fLoanPhase.DataModelExpenses())
      {
        // Each item gets MakeLabel with the portfolio settings before it is listed, so its display
        // label is set when shown.
        item.MakeLabel(db.PortfolioSettings);
        Expenses.Add(item);
      }
    }

    private void AddLoanExpense()
    {
      LoanExpense expense = new LoanExpense
      {
        LoanID = this.Loan.LoanID,
        ExpenseDate = DateTime.Today
      };
      bool? nullable = Common.ShowDialog(() => new LoanExpenseDialog(), expense, mainWindow);
      bool flag = true;
      // ShowDialog returns a nullable bool; this test passes only for true, so a false or null
      // (cancelled) result skips the write.
      if (nullable.GetValueOrDefault() == flag & nullable.HasValue)
      {
        db.Write(expense);
        UpdateExpensesList(true);
        // The list was rebuilt, so the new record is found again by ExpenseID; FirstOrDefault
        // yields null if no match, which also clears HasExpense.
        SelectedExpense = Expenses.FirstOrDefault(m => m.ExpenseID == expense.ExpenseID);
      }
    }

    private void EditLoanExpense()
    {
      if (this.SelectedExpense == null)
        return;
      // The dialog edits a copy, so cancelling leaves the selected expense unchanged; the copy is
      // written only on OK.
      LoanExpense expense = new LoanExpense();
      SelectedExpense.CopyPublicFieldsTo(expense);
      bool? nullable = Common.ShowDialog(() => new LoanExpenseDialog(), expense, mainWindow);
      bool flag = true;
      if (nullable.GetValueOrDefault() == flag & nullable.HasValue)
      {
        db.Write(expense);
        UpdateExpensesList(true);
        SelectedExpense = Expenses.FirstOrDefault(m => m.ExpenseID == expense.ExpenseID);
      }
    }

    private void DeleteLoanExpense()
    {
      if (SelectedExpense == null)
        return;
      LoanExpense model = SelectedExpense;
      if (!Common.Confirm("Are you sure you want to permanently delete the expense " +
        model.TextLabel + "?", "Confirm Delete"))
        return;
      db.Delete(model);
      // Selection is cleared before the reload because the deleted item will not be in the rebuilt
      // list.
      SelectedExpense = null;
      UpdateExpensesList(true);
    }

    public string BorrowerNotes
    {
      get => fBorrowerNotes;
      set
      {
        SetProperty(() => BorrowerNotes, ref fBorrowerNotes, value);
        // Both null and empty text leave BorrowerHasNotes false.
        BorrowerHasNotes = !string.IsNullOrEmpty(BorrowerNotes);
      }
    }

    public string LenderNotes
    {
      get => fLenderNotes;
      set
      {
        SetProperty(() => LenderNotes, ref fLenderNotes, value);
        // Same rule as BorrowerHasNotes: null or empty text gives false.
        LenderHasNotes = !string.IsNullOrEmpty(LenderNotes);
      }
    }

    public bool BorrowerHasNotes
    {
      get => fBorrowerHasNotes;
      set => SetProperty(() => BorrowerHasNotes, ref fBorrowerHasNotes, value);
    }

    public bool LenderHasNotes
    {
      get => fLenderHasNotes;
      set => SetProperty(() => LenderHasNotes, ref fLenderHasNotes, value);
    }

    public ObservableCollection<QuickNote> Notes
    {
      get => fNotes;
      set => fNotes = value;
    }

    public QuickNote SelectedNote
    {
      get => fSelectedNote;
      set
      {
        SetProperty(() => SelectedNote, ref fSelectedNote, value);
        HasNote = SelectedNote != null;
      }
    }

    public bool HasNote
    {
      get => fHasNote;
      set => SetProperty(() => HasNote, ref fHasNote, value);
    }

    private void UpdateNotesList(bool reload)
    {
      Notes.Clear();
      if (reload)
        fLoanPhase.Notes(db);
      // Materialized with ToList so ForEach can run over the records.
      var records = fLoanPhase.DataModelNotes().ToList();
      records.ForEach(n =>
      {
        // Each note's extra binary data is read from db before the note is listed.
        n.RetrieveExtraBinaryData(db);
        Notes.Add(n);
      });
    }

    private void AddNote()
    {
      var note = new QuickNote
      {
        LoanID = this.Loan.LoanID,
        NoteDate = DateTime.Now,
        Reminder = false,
        rawText = "",
        Text = ""
      };
      AddEditNoteVM viewModel = new AddEditNoteVM
      {
        Note = note,
        SelectedTime = note.NoteDate
      };
      bool? nullable = Common.ShowDialog(() => new QuickNoteDialog(), viewModel, mainWindow);
      bool flag = true;
      if (nullable.GetValueOrDefault() == flag & nullable.HasValue)
      {
        // The text edited in the dialog is synced with sync_from_raw before Write, and the extra
        // binary data is saved after the record.
        note.sync_from_raw();
        db.Write(note);
        note.SaveExtraBinaryData(db);
        UpdateNotesList(true);
      }
    }

    private void EditNote()
    {
      if (SelectedNote == null)
        return;
      // Unlike expenses and folders, the selected note itself is passed to the dialog rather than
      // a copy.
      QuickNote note = SelectedNote;
      // The note's full text is read before the dialog opens, so the dialog edits all of it.
      note.RetrieveExtraBinaryData(db);
      AddEditNoteVM viewModel = new AddEditNoteVM
      {
        Note = note,
        SelectedTime = note.NoteDate
      };
      bool? nullable = Common.ShowDialog(() => new QuickNoteDialog(), viewModel, mainWindow);
      bool flag = true;
      if (nullable.GetValueOrDefault() == flag & nullable.HasValue)
      {
        note.sync_from_raw();
        db.Write(note);
        note.SaveExtraBinaryData(db);
        UpdateNotesList(true);
      }
    }

    private void RemoveNote()
    {
      if (SelectedNote == null)
        return;
      if (!Common.Confirm("Are you sure you want to permanently delete the note " +
        SelectedNote?.ToString() + "?", "Confirm Delete"))
        return;
      // rawText is set to null and saved through SaveExtraBinaryData before the note record is
      // deleted.
      SelectedNote.rawText = null;
      SelectedNote.SaveExtraBinaryData(db);
      db.Delete(SelectedNote);
      // The note is removed from Notes directly instead of rebuilding the list.
      Notes.Remove(SelectedNote);
    }

    public ObservableCollection<Attachment> Attachments
    {
      get => fAttachments;
      set => fAttachments = value;
    }

    public Attachment SelectedAttachment
    {
      get => fSelectedAttachment;
      set
      {
        SetProperty(() => SelectedAttachment, ref fSelectedAttachment, value);
        HasAttachment = SelectedAttachment != null;
        // Short-circuits on HasAttachment, so IsGroup is read only for a non-null selection; true
        // only for a folder row.
        AttachmentFolderSelected = HasAttachment && SelectedAttachment.IsGroup;
      }
    }

    public bool HasAttachment
    {
      get => fHasAttachment;
      set => SetProperty(() => HasAttachment, ref fHasAttachment, value);
    }

    public bool AttachmentFolderSelected
    {
      get => fAttachmentFolderSelected;
      set => SetProperty(() => AttachmentFolderSelected, ref fAttachmentFolderSelected, value);
    }

    /// <summary>
    /// Root folders (ParentFolderID empty) come first, sorted by name, each expanded in tree order;
    /// loose files follow, newest FileDate first. Example: roots B and A plus loose files dated
    /// March and January give A's tree, B's tree, March, January.
    /// </summary>
    private void UpdateAttachments(bool reload)
    {
      Attachments.Clear();
      if (reload)
        fLoanPhase.Attachments(db);
      // Format of FolderDepth : root folders start at 0; contents of a root folder 1; etc
      var attachments = new List<Attachment>();
      var attachFolders =
        fLoanPhase.DataModelAttachmentFolders()
        .Where(f => f.ParentFolderID == Guid.Empty)
        .OrderBy(f => f.Name);
      foreach (AttachmentFolder folder in attachFolders)
        attachments.AddRange(RecurseAttachmentFolders(folder, 0));
      // Loose files get no FolderDepth assignment here, unlike rows built by
      // RecurseAttachmentFolders.
      fLoanPhase.DataModelAttachments()
        .Where(a => a.AttachmentFolderID == Guid.Empty)
        .OrderByDescending(a => a.FileDate).ToList()
        .ForEach(a => attachments.Add(new Attachment(a)));
      // Built in a local list first, then copied into the bound collection.
      attachments.ForEach(a => Attachments.Add(a));
    }
    /// <summary>
    /// Builds the flattened tree for one folder: the folder row at folderDepth, then its subfolders
    /// recursively (each by name), then its own files at folderDepth + 1 ordered by FileDate
    /// then FileName. A root folder holding one subfolder with one file yields depths 0, 1, 2.
    /// </summary>
    private List<Attachment> RecurseAttachmentFolders(AttachmentFolder folder, int folderDepth)
    {
      var folders = new List<Attachment>();
      folders.Add(new Attachment(folder) { FolderDepth = folderDepth });
      // A folder with no subfolder and no file is emitted alone.
      if (!fLoanPhase.DataModelAttachmentFolders().Any(f => f.ParentFolderID == folder.AttachmentFolderID) && !fLoanPhase.DataModelAttachments().Any(a => a.AttachmentFolderID == folder.AttachmentFolderID))
        return folders;
      // Each recursion level scans every folder and attachment of the phase again to find this
      // folder's children.
      var subFolders = fLoanPhase.DataModelAttachmentFolders()
        .Where(f => f.ParentFolderID == folder.AttachmentFolderID)
        .OrderBy(f => f.Name).ToList();
      foreach (AttachmentFolder subFolder in subFolders)
        folders.AddRange(RecurseAttachmentFolders(subFolder, folderDepth + 1));
      // Files inside a folder are ordered oldest first, then by name, the reverse date order of
      // loose root files.
      var moreFolders = fLoanPhase.DataModelAttachments()
        .Where(a => a.AttachmentFolderID == folder.AttachmentFolderID)
        .OrderBy(a => a.FileDate).ThenBy(a => a.FileName).ToList();
      foreach (var moreFolder in moreFolders)
        folders.Add(new Attachment(moreFolder) { FolderDepth = folderDepth + 1 });
      return folders;
    }

    private void AddAttachments()
    {
      Microsoft.Win32.OpenFileDialog openFileDialog1 = new Microsoft.Win32.OpenFileDialog
      {
        Filter = "All Files (*.*)|*.*",
        Multiselect = true,
      };

      // New files go into the selected folder row; with no selection, or a file row selected, they
      // go to the root (Guid.Empty).
      var fldrId = Guid.Empty;
      if (SelectedAttachment != null && SelectedAttachment.IsGroup && SelectedAttachment.Folder != null)
        fldrId = SelectedAttachment.Folder.AttachmentFolderID;

      bool? nullable = openFileDialog1.ShowDialog();
      bool flag = true;
      if (nullable.GetValueOrDefault() == flag & nullable.HasValue)
        AddAttachments(openFileDialog1.FileNames, fldrId);
    }

    private void AddDocumentFolder()
    {
      AttachmentFolder folder = new AttachmentFolder
      {
        LoanID = this.Loan.LoanID,
        Name = "New Folder"
      };

      // A new folder is nested under the selected folder row; otherwise its ParentFolderID stays
      // at its default.
      if (SelectedAttachment != null && SelectedAttachment.IsGroup && SelectedAttachment.Folder != null)
        folder.ParentFolderID = SelectedAttachment.Folder.AttachmentFolderID;

      bool? nullable = Common.ShowDialog(() => new EditFolder(), folder, mainWindow);
      bool flag = true;
      if (nullable.GetValueOrDefault() == flag & nullable.HasValue)
      {
        db.Write(folder);
        UpdateAttachments(true);
      }
    }
    private void EditDocumentFolder()
    {
      if (SelectedAttachment != null && SelectedAttachment.IsGroup && SelectedAttachment.Folder != null)
      {
        // The dialog edits a copy of the folder, so cancelling leaves the listed folder unchanged.
        var folder = new AttachmentFolder();
        SelectedAttachment.Folder.CopyPublicFieldsTo(folder);
        bool? nullable = Common.ShowDialog(() => new EditFolder(), folder, mainWindow);
        bool flag = true;
        if (nullable.GetValueOrDefault() == flag & nullable.HasValue)
        {
          db.Write(folder);
          UpdateAttachments(true);
        }
      }
    }

    private void RemoveAttachment()
    {
      if (SelectedAttachment == null)
        return;
      if (SelectedAttachment.IsGroup && SelectedAttachment.Folder != null)
      {
        // This is a folder
        if (!Common.Confirm("Really delete this folder and all attchements in this folder and any subfolders?", "Confirm Delete"))
          return;
        // DeleteAttachmentFolder is called with the folder's id before the folder record itself is
        // deleted.
        DeleteAttachmentFolder(SelectedAttachment.Folder.AttachmentFolderID);
        db.Delete(SelectedAttachment.Folder);
        UpdateAttachments(true);
      }
      else
      {
        if (!Common.Confirm("Are you sure you want to permanently delete the attachment " +
          SelectedAttachment.Attachment.FileName + "?", "Confirm Delete"))
          return;
        DeleteAttachment(SelectedAttachment.Attachment);
        // The row is removed first, then the whole tree is rebuilt from a fresh reload.
        Attachments.Remove(SelectedAttachment);
        UpdateAttachments(true);
      }
    }
  }
}
