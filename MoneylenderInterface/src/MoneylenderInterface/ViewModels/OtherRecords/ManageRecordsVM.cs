using System;
using System.Linq;
using MoneylenderEntities3;

namespace MoneylenderInterface.ViewModels.OtherRecords
{
    /// <summary>
    /// A list of one kind of the portfolio's records, with a command for its buttons (New and Edit through the record's wizard, Delete) (the
    /// ManageButtons, whatever their prefix); while IsSelecting, the window picks one of them.
    /// </summary>
    public abstract class ManageRecordsVM<T> : ViewModelBase where T : class, IComparable
    {
        protected readonly IPortfolioAccess data;
        private T[] records;
        private T selected;
        private bool isSelecting;
        private RelayCommand doSomething;

        protected ManageRecordsVM(IPortfolioAccess data)
        {
            this.data = data;
            Load();
        }

        public T[] Records { get => records; set => SetProperty(() => Records, ref records, value); }

        public T Selected
        {
            get => selected;
            set
            {
                SetProperty(() => Selected, ref selected, value);
                OnPropertyChanged(() => HasSelection);
            }
        }

        public bool HasSelection => Selected != null;

        /// <summary>
        /// The window was opened to pick one record (its Select button).
        /// </summary>
        public bool IsSelecting { get => isSelecting; set => SetProperty(() => IsSelecting, ref isSelecting, value); }

        public RelayCommand DoSomething => doSomething ?? (doSomething = new RelayCommand(choice =>
        {
            string command = (string)choice;
            if (command.EndsWith("New"))
                Edit(New());
            else if (command.EndsWith("Edit") && HasSelection)
                Edit(Copy(Selected));
            else if (command.EndsWith("Delete") && HasSelection)
                Delete();
        }));

        /// <summary>
        /// The records sorted as they compare (by name).
        /// </summary>
        protected void Load(Guid keepSelected = default(Guid))
        {
            Records = data.Read<T>().OrderBy(record => record).ToArray();
            Selected = Records.FirstOrDefault(record => IdOf(record) == keepSelected);
        }

        /// <summary>
        /// The record goes through its wizard, which saves it when finished.
        /// </summary>
        private void Edit(T record)
        {
            if (RunWizard(record))
                Load(IdOf(record));
        }

        /// <summary>
        /// A record that a loan still names stays; any other goes once the user agrees.
        /// </summary>
        private void Delete()
        {
            if (IsInUse(Selected))
            {
                Common.ShowMessage(Describe(Selected) + " is part of a loan and cannot be deleted.");
                return;
            }
            if (!Common.QueryUser("Permanently delete " + Describe(Selected) + "?", "Confirm Delete"))
                return;
            data.Delete(Selected);
            Load();
        }

        private T Copy(T record)
        {
            T copy = New();
            Evlatia.Common.CopyProperties(record, copy);
            return copy;
        }

        protected abstract T New();

        protected abstract Guid IdOf(T record);

        protected abstract string Describe(T record);

        protected abstract bool IsInUse(T record);

        protected abstract bool RunWizard(T record);
    }
}
