using System;
namespace MoneylenderEntities3
{
    // LOCAL ONLY scaffolding
    public partial class FilePortfolio
    {
        public void calculateLoan(Guid loanID) => throw new NotSupportedException();
        public void calculateLoan(Guid loanID, DateTime date) => throw new NotSupportedException();
        public void refreshAmountDue(Guid loanID) => throw new NotSupportedException();
        public bool AutoPayReInvite(Guid loanID) => throw new NotSupportedException();
        public bool AutoPayEnrollLoan(Guid loanID, out string message) => throw new NotSupportedException();
        public AutoPayIntercom.EnrollmentResponse AutoPayEnrollPortfolio(string userName, string password) => throw new NotSupportedException();
    }
}
