using System;
using System.IO;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Xunit;

namespace Moneylender.Tests.MoneylenderEntities3
{
    /// <summary>
    /// The tests that open portfolio files share the program-wide settings and demo limits, so
    /// they run one after another.
    /// </summary>
    [CollectionDefinition("Portfolio files")]
    public class PortfolioFilesCollection { }

    /// <summary>
    /// Portfolio files in a temp folder, and a loan with its borrower, lender and settings.
    /// </summary>
    public sealed class PortfolioFiles : IDisposable
    {
        public readonly string Folder = Path.Combine(Path.GetTempPath(), "mlp3-" + Guid.NewGuid().ToString("N"));

        public PortfolioFiles() { Directory.CreateDirectory(Folder); }

        public string PathOf(string name) => Path.Combine(Folder, name);

        public FilePortfolio Open(string name, string password = FilePortfolio.DefaultPassword)
        {
            var portfolio = new FilePortfolio();
            Assert.True(portfolio.Open(PathOf(name)));
            Assert.True(portfolio.OpenActualFileWithPassword(password));
            return portfolio;
        }

        public static Loan AddLoan(IPortfolioAccess portfolio, Borrower borrower, Lender lender, string accountNumber)
        {
            var loan = new Loan { LoanID = Guid.NewGuid(), AccountNumber = accountNumber, LoanType = LoanType.Amortized, Closed = LoanClosedStatuses.Open, OriginationDate = new DateTime(2024, 1, 15) };
            portfolio.Write(loan);
            portfolio.Write(new LoanBorrowerSetting { LoanBorrowerID = Guid.NewGuid(), LoanID = loan.LoanID, BorrowerID = borrower.BorrowerID, IsPrimary = true });
            portfolio.Write(new LoanLenderSetting { LoanLenderID = Guid.NewGuid(), LoanID = loan.LoanID, LenderID = lender.LenderID, IsServicingLender = true, OwnershipRatio = 1 });
            portfolio.Write(new LoanInterestSetting { LoanInterestID = Guid.NewGuid(), LoanID = loan.LoanID, Rate = 6.5, InterestType = LoanInterestTypes.AnnualRate, FirstInstance = loan.OriginationDate });
            portfolio.Write(new LoanPaymentSetting { LoanPaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentAmount = 250, ScheduleType = ScheduleTypes.Monthly, FirstInstance = new DateTime(2024, 2, 15), NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 12 });
            return loan;
        }

        public void Dispose()
        {
            try { Directory.Delete(Folder, true); } catch { }
        }
    }
}
