using System;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;

namespace MoneylenderInterface.ViewModels.Loans
{
    /// <summary>
    /// A special setting of a loan (forbearance, forgiveness, how interest and escrow are handled
    /// meanwhile) as a SpecialDialog edits it: a working copy that AddToSettings writes into the
    /// setting to save.
    /// </summary>
    public class SpecialVM : ViewModelBase
    {
        private LoanSpecialSetting setting;

        /// <summary>
        /// A new setting starts at the loan's next due date and returns to normal three months later.
        /// </summary>
        public SpecialVM(LoanData loan)
        {
            Loan = loan;
            DateTime start = loan.Loan.NextPaymentDue > DateTime.MinValue ? loan.Loan.NextPaymentDue : DateTime.Today;
            Setting = new LoanSpecialSetting { LoanID = loan.Loan.LoanID, ForbearanceBeginningDate = start, ReturnToNormalDate = start.AddMonths(3) };
        }

        public SpecialVM(LoanSpecialSetting existing, LoanData loan)
        {
            Loan = loan;
            var copy = new LoanSpecialSetting();
            Evlatia.Common.CopyProperties(existing, copy);
            Setting = copy;
        }

        public LoanData Loan { get; }

        public LoanSpecialSetting Setting { get => setting; set => SetProperty(() => Setting, ref setting, value); }

        /// <summary>
        /// Writes the edited terms into the setting; its own ID and loan stay.
        /// </summary>
        public void AddToSettings(LoanSpecialSetting target)
        {
            Evlatia.Common.CopyProperties(Setting, target, new[] { nameof(LoanSpecialSetting.SpecialID), nameof(LoanSpecialSetting.LoanID) });
        }
    }
}
