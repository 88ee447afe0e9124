using System;
using System.Linq;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using MoneylenderInterface.Escrow;
using MoneylenderInterface.Escrow.ViewModels;
using Moneylender.Tests.MoneylenderEntities3;
using Xunit;
using Common = global::MoneylenderInterface.Common;

namespace Moneylender.Tests.MoneylenderInterface
{
    /// <summary>
    /// The escrow screens' view models on a loan made in a portfolio file: 1000 lent on Jan 1 2024 at
    /// 12%, 88.85 due on the 1st of each month from Feb 1 2024 (36 times). Each dialog is answered by
    /// the test from the record it edits.
    /// </summary>
    [Collection("Portfolio files")]
    public sealed class EscrowTests : IDisposable
    {
        static readonly DateTime Jan1 = new DateTime(2024, 1, 1);
        readonly PortfolioFiles files = new PortfolioFiles();
        readonly FilePortfolio portfolio;
        readonly Loan loan;

        public EscrowTests()
        {
            portfolio = files.Open("escrow.mlp3");
            loan = new Loan { LoanID = Guid.NewGuid(), AccountNumber = "E-1", LoanType = LoanType.Amortized, OriginationDate = Jan1, GracePeriod = 10, DailyInterestModifier = DailyInterestModifier.Days365 };
            portfolio.Write(loan);
            portfolio.Write(new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = loan.LoanID, PrincipalAmount = 1000, DatePaid = Jan1 });
            portfolio.Write(new LoanInterestSetting { LoanInterestID = Guid.NewGuid(), LoanID = loan.LoanID, Rate = 12, InterestType = LoanInterestTypes.AnnualRate, ScheduleType = ScheduleTypes.Monthly, FirstInstance = Jan1 });
            portfolio.Write(new LoanPaymentSetting { LoanPaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentAmount = 88.85, PaymentMode = PaymentMode.FixedAmount, ScheduleType = ScheduleTypes.Monthly, FirstInstance = Jan1.AddMonths(1), NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 36 });
            Common.Prompt = (text, caption, askYesNo) => true;
        }

        public void Dispose()
        {
            Common.Dialog = (create, dataContext, owner) => false;
            portfolio.Close();
            files.Dispose();
        }

        void Pay(DateTime date, double amount) => portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = date, Amount = amount });

        [Fact]
        public void AChargeAndAPaidDisbursementMoveTheEscrowBalance()
        {
            Common.Dialog = (create, dataContext, owner) =>
            {
                if (dataContext is LoanEscrowSetting charge)
                {
                    charge.Amount = 50;
                    charge.StartDate = Jan1;
                }
                if (dataContext is EscrowDisbursement disbursement)
                {
                    disbursement.Amount = 120;
                    disbursement.Date = new DateTime(2024, 3, 15);
                    disbursement.State = EscrowDisbursementStates.Paid;
                    disbursement.DisbursementType = EscrowDisbursementType.PropertyTax;
                }
                return true;
            };
            Pay(new DateTime(2024, 2, 1), 138.85);
            Pay(new DateTime(2024, 3, 1), 138.85);
            Pay(new DateTime(2024, 4, 1), 138.85);

            var charges = new ManageChargesVM(portfolio, loan);
            charges.DoSomething.Execute("ChargeNew");
            var disbursements = new ManageDisbursementsVM(portfolio, loan);
            disbursements.DoSomething.Execute("DisbursementNew");

            Assert.Equal(50, charges.Charges.Single().Amount);
            Assert.Equal(120, disbursements.Disbursements.Single().Amount);
            var account = new ManageEscrowAccountVM(portfolio, loan);
            // Three payments brought 3 x 50 into escrow; 120 was paid out of it.
            Assert.Equal(30, account.EscrowBalance, 2);
            Assert.Equal(50, account.ChargeAmount);
            Assert.Equal("There are no unpaid disbursements on this loan.", account.PendingDisbursements.Single());
        }

        [Fact]
        public void ApprovingARecurringDisbursementWritesItsNextOccurrenceOnce()
        {
            var tax = new EscrowDisbursement { EscrowDisbrsementID = Guid.NewGuid(), LoanID = loan.LoanID, Date = new DateTime(2024, 6, 10), Amount = 900, Recurrence = EscrowRecurrence.Annually };
            portfolio.Write(tax);
            Common.Dialog = (create, dataContext, owner) => { ((EscrowDisbursement)dataContext).State = EscrowDisbursementStates.Paid; return true; };
            var disbursements = new ManageDisbursementsVM(portfolio, loan);

            disbursements.SelectedDisbursement = disbursements.Disbursements.Single();
            disbursements.DoSomething.Execute("DisbursementEdit");
            disbursements.SelectedDisbursement = disbursements.Disbursements.Single(d => d.Date == tax.Date);
            disbursements.DoSomething.Execute("DisbursementEdit");

            var next = disbursements.Disbursements.Single(d => d.Date != tax.Date);
            Assert.Equal(new DateTime(2025, 6, 10), next.Date);
            Assert.Equal(900, next.Amount);
            Assert.Equal(EscrowDisbursementStates.EstimatedAmount, next.State);
            Assert.True(disbursements.Disbursements.Single(d => d.Date == tax.Date).CopiedForward);
        }

        /// <summary>
        /// The year from Jan 1 2025 has 12 payments and two disbursements: 1200 of tax on Mar 10 and
        /// 600 of insurance on Oct 10, so 150 a payment would leave the account 750 short on Apr 1.
        /// </summary>
        [Fact]
        public void TheCalculatorProposesChargesForAKnownTaxAndInsurance()
        {
            portfolio.Write(new EscrowDisbursement { EscrowDisbrsementID = Guid.NewGuid(), LoanID = loan.LoanID, Date = new DateTime(2025, 3, 10), Amount = 1200, DisbursementType = EscrowDisbursementType.PropertyTax });
            portfolio.Write(new EscrowDisbursement { EscrowDisbrsementID = Guid.NewGuid(), LoanID = loan.LoanID, Date = new DateTime(2025, 10, 10), Amount = 600, DisbursementType = EscrowDisbursementType.PropertyInsurance });

            var calculator = new EscrowChargeCalculatorVM(portfolio, loan) { TargetRecalcDate = new DateTime(2025, 1, 1) };

            Assert.Equal(1800, calculator.TotalDisbursals);
            Assert.Equal(300, calculator.PermittedMinimum);
            // Zero by Apr 1 takes 750 more over 3 payments; 300 by then takes 350 a payment, and 500
            // to have 300 already after the first one.
            Assert.Equal(400, calculator.RecommendedCharge);
            Assert.Equal(500, calculator.WellFundedCharge);
            Assert.True(calculator.IsDepositRecommended);
            Assert.Equal(1050, calculator.RecommendedDeposit);
            Assert.Equal(150, calculator.DepositCharge);
            Assert.Equal(237.50, calculator.ProratedCharge);

            calculator.DoSomething.Execute("setNormal");
            var charge = portfolio.Matches<LoanEscrowSetting>(c => c.LoanID == loan.LoanID).Single();
            Assert.Equal(400, charge.Amount);
            Assert.Equal(new DateTime(2025, 12, 31), charge.EndDate);
        }
    }
}
