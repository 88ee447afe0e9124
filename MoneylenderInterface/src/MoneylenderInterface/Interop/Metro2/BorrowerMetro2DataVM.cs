using MoneylenderEntities3.Records;
using System.Collections.Generic;

namespace MoneylenderInterface.Interop.Metro2
{
    /// <summary>
    /// The borrower's Metro 2 data edited in the borrower wizard: the address indicator, the
    /// residence code, and which consumer details changed since the last report (reported as the
    /// consumer transaction type). FromRecord loads a borrower; PersistFromMetroRequest writes the
    /// edits back into the borrower that was loaded, and leaves any other borrower untouched.
    /// </summary>
    public class BorrowerMetro2DataVM : ViewModelBase
    {
        private Borrower loaded;
        private string addressIndicator, residenceCode;
        private bool nameChanged, addressChanged, ssnChanged;

        public List<string> AddressIndicatorChoices { get; } = new List<string>
        {
            "", "C - Confirmed/verified address", "Y - Known to be the consumer's address", "N - Not confirmed address",
            "M - Military address", "S - Secondary address", "B - Business address", "U - Non-deliverable address",
            "D - Data reporter's default address", "P - Bill payer service"
        };

        public List<string> ResidenceCodeChoices { get; } = new List<string> { "", "O - Owns", "R - Rents" };

        public string AddressIndicator { get => addressIndicator; set => SetProperty(() => AddressIndicator, ref addressIndicator, value); }
        public string ResidenceCode { get => residenceCode; set => SetProperty(() => ResidenceCode, ref residenceCode, value); }
        public bool NameChanged { get => nameChanged; set => SetProperty(() => NameChanged, ref nameChanged, value); }
        public bool AddressChanged { get => addressChanged; set => SetProperty(() => AddressChanged, ref addressChanged, value); }
        public bool SsnChanged { get => ssnChanged; set => SetProperty(() => SsnChanged, ref ssnChanged, value); }

        public void FromRecord(Borrower borrower)
        {
            loaded = borrower;
            AddressIndicator = Choice(AddressIndicatorChoices, borrower.M2AddressIndicator);
            ResidenceCode = Choice(ResidenceCodeChoices, borrower.M2ResidenceCode);
            NameChanged = borrower.M2ConsumerPendingValues.HasFlag(Metro2ConsumerChanges.Name);
            AddressChanged = borrower.M2ConsumerPendingValues.HasFlag(Metro2ConsumerChanges.Address);
            SsnChanged = borrower.M2ConsumerPendingValues.HasFlag(Metro2ConsumerChanges.SSN);
        }

        public void PersistFromMetroRequest(Borrower borrower)
        {
            if (borrower != loaded)
                return;
            borrower.M2AddressIndicator = Code(AddressIndicator);
            borrower.M2ResidenceCode = Code(ResidenceCode);
            Metro2ConsumerChanges pending = borrower.M2ConsumerPendingValues & ~(Metro2ConsumerChanges.Name | Metro2ConsumerChanges.Address | Metro2ConsumerChanges.SSN);
            if (NameChanged) pending |= Metro2ConsumerChanges.Name;
            if (AddressChanged) pending |= Metro2ConsumerChanges.Address;
            if (SsnChanged) pending |= Metro2ConsumerChanges.SSN;
            borrower.M2ConsumerPendingValues = pending;
        }

        /// <summary>
        /// The entry of a list whose code (its first letter) is the stored code; the code itself
        /// when no entry has it.
        /// </summary>
        private static string Choice(List<string> choices, string code)
        {
            if (string.IsNullOrEmpty(code))
                return "";
            return choices.Find(choice => choice.StartsWith(code + " ")) ?? code;
        }

        private static string Code(string choice)
        {
            return string.IsNullOrEmpty(choice) ? "" : choice.Split(' ')[0];
        }
    }
}
