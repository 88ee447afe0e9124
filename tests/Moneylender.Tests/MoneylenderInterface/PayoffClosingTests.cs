using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Serialization;
using System.Threading;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Calculator;
using MoneylenderEntities3.Records;
using Moneylender.Tests.MoneylenderEntities3;
using Xunit;
using Common = global::MoneylenderInterface.Common;
using Limits = global::MoneylenderEntities3.Common.Limits;
using MainVM = global::MoneylenderInterface.MainVM;
using MainWindow = global::MoneylenderInterface.MainWindow;
using PaymentDialogVM = global::MoneylenderInterface.LoanRecords.PaymentDialogVM;
using PrintTemplateVM = global::MoneylenderInterface.Templates.PrintTemplateVM;
using ProgramSettings = global::MoneylenderInterface.ProgramSettings;
using LoanClosingVM = global::MoneylenderInterface.PayoffClosing.LoanClosingVM;
using PayoffCalculatorVM = global::MoneylenderInterface.PayoffClosing.PayoffCalculatorVM;
using RefinanceCalculatorVM = global::MoneylenderInterface.PayoffClosing.RefinanceCalculatorVM;

namespace Moneylender.Tests.MoneylenderInterface
{
    /// <summary>
    /// The payoff calculator, the refinance calculator and the loan-closing wizard through their view
    /// models, on loans of a portfolio file made here: 1000 lent on the first day at 12% a year,
    /// billed 88.85 a month from the next month (12 times), in demo mode.
    /// </summary>
    [Collection("Portfolio files")]
    public sealed class PayoffClosingTests : IDisposable
    {
        static readonly DateTime Jan1 = new DateTime(2024, 1, 1), Feb1 = new DateTime(2024, 2, 1), Mar1 = new DateTime(2024, 3, 1);
        readonly PortfolioFiles files = new PortfolioFiles();
        readonly FilePortfolio portfolio;
        readonly Borrower borrower = new Borrower { BorrowerID = Guid.NewGuid(), FirstName = "Ann", LastName = "Smith" };
        readonly Lender lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
        readonly Func<Func<object>, object, object, bool?> dialog = Common.Dialog;
        readonly List<string> shown = new List<string>();
        ActivationServer.ActivationServer activation;

        public PayoffClosingTests()
        {
            portfolio = files.Open("payoff.mlp3");
            portfolio.Write(borrower);
            portfolio.Write(lender);
        }

        public void Dispose()
        {
            Common.Dialog = dialog;
            if (activation != null)
            {
                Environment.SetEnvironmentVariable("NYX_ACTIVATION_SERVER", null);
                activation.Dispose();
            }
            portfolio.Close();
            files.Dispose();
        }

        /// <summary>
        /// The main view model as the program starts it (licence refused by the stand-in), with the
        /// loan selected in its list; its window holds only the details panel's place. Dialogs are
        /// answered by the handler, messages answered yes.
        /// </summary>
        MainVM StartWithLoanSelected(Loan loan, Func<object, bool> answer)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            activation = new ActivationServer.ActivationServer(port);
            Environment.SetEnvironmentVariable("NYX_ACTIVATION_SERVER", activation.Url);
            ProgramSettings.FilePath = files.PathOf("Settings.xml");
            Common.Settings.AutoOpenLastFile = false;
            SynchronizationContext.SetSynchronizationContext(null);
            Common.Prompt = (text, caption, askYesNo) => { shown.Add(text); return true; };
            var vm = new MainVM();
            Assert.True(Limits.DemoMode);
            Common.Dialog = (create, dataContext, owner) => answer(dataContext);
            var window = (MainWindow)FormatterServices.GetUninitializedObject(typeof(MainWindow));
            window.LoanDetails = new System.Windows.Controls.ContentControl();
            vm.mainView = window;
            vm.data = portfolio;
            Common.currentSettings = portfolio.PortfolioSettings;
            vm.ListVM = new global::Moneylender3.Admin.DataModel();
            var row = new global::Moneylender3.Admin.Loan(portfolio.GetLoan(loan.LoanID));
            vm.ListVM.SelectedLoan = row;
            vm.ListVM.SelectedLoans.Add(row);
            Assert.True(vm.IsOneLoanSelected);
            return vm;
        }

        Loan NewLoan(LoanType type, DateTime from)
        {
            var loan = new Loan { LoanID = Guid.NewGuid(), AccountNumber = "P-1", LoanType = type, OriginationDate = from, GracePeriod = 10, DailyInterestModifier = DailyInterestModifier.Days365, PaymentCount = 12 };
            portfolio.Write(loan);
            portfolio.Write(new LoanBorrowerSetting { LoanBorrowerID = Guid.NewGuid(), LoanID = loan.LoanID, BorrowerID = borrower.BorrowerID, IsPrimary = true });
            portfolio.Write(new LoanLenderSetting { LoanLenderID = Guid.NewGuid(), LoanID = loan.LoanID, LenderID = lender.LenderID, IsServicingLender = true, OwnershipRatio = 1 });
            portfolio.Write(new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = loan.LoanID, PrincipalAmount = 1000, DatePaid = from });
            portfolio.Write(new LoanInterestSetting { LoanInterestID = Guid.NewGuid(), LoanID = loan.LoanID, Rate = 12, InterestType = LoanInterestTypes.AnnualRate, ScheduleType = ScheduleTypes.Monthly, FirstInstance = from });
            portfolio.Write(new LoanPaymentSetting { LoanPaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentAmount = 88.85, PaymentMode = PaymentMode.FixedAmount, ScheduleType = ScheduleTypes.Monthly, FirstInstance = from.AddMonths(1), NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 12 });
            return loan;
        }

        void Pay(Loan loan, DateTime date, double amount)
        {
            portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = loan.LoanID, PaymentDate = date, Amount = amount, PaymentType = PaymentTypes.Regular });
        }

        [Fact]
        public void ThePayoffOnADateIsThePrincipalTheInterestToThatDayAndTheFees()
        {
            var loan = NewLoan(LoanType.AmortizedDailyInterest, Jan1);
            portfolio.Write(new LoanLateFeeSetting { LateFeeID = Guid.NewGuid(), LoanID = loan.LoanID, FeeAmount = 25, FeeType = LateFeeTypes.FixedAmount, EffectiveDate = Jan1 });
            var vm = new PayoffCalculatorVM(portfolio, loan);
            Assert.Equal("P-1", vm.LoanNumber);
            Assert.Equal("First Lending", vm.LenderName);

            // 20 days on 1000 at 12%/365 = 6.58, nothing due yet.
            vm.TargetPayoffDate = new DateTime(2024, 1, 21);
            Assert.Equal(1006.58, vm.PayoffQuote.TotalPayoff, 2);
            Assert.Equal(0, vm.PayoffQuote.Fees);

            // Feb 1 went unpaid: 25 late on Feb 11; 50 days of interest = 10.19 charged on Feb 1 and 6.25 since.
            vm.TargetPayoffDate = new DateTime(2024, 2, 20);
            Assert.Equal(1000, vm.PayoffQuote.Principal, 2);
            Assert.Equal(16.44, vm.PayoffQuote.Interest + vm.PayoffQuote.DailyInterest, 2);
            Assert.Equal(25, vm.PayoffQuote.Fees, 2);
            Assert.Equal(1041.44, vm.PayoffQuote.TotalPayoff, 2);
        }

        [Fact]
        public void ClosingAnOverpaidLoanRefundsTheSurplusAndClosesItSatisfied()
        {
            var loan = NewLoan(LoanType.Amortized, Jan1);
            Pay(loan, Feb1, 88.85);
            // 10.00 interest on Feb 1 and 9.21 on Mar 1 leave 921.15 + 9.21 = 930.36 owed: 20 too much.
            Pay(loan, Mar1, 950.36);
            var vm = new LoanClosingVM(portfolio, loan) { ClosingDate = new DateTime(2024, 3, 5) };

            vm.NextStep();
            Assert.Equal(LoanClosingVM.ClosingSteps.BalanceSurplus, vm.CurrentStep);
            Assert.Equal(20, vm.BalanceSurplus, 2);
            Assert.Equal(LoanClosedStatuses.Satisfied, vm.ClosedStatus);
            vm.NextStep();
            Assert.Equal(LoanClosingVM.ClosingSteps.Overview, vm.CurrentStep);
            vm.PreviousStep();
            Assert.Equal(LoanClosingVM.ClosingSteps.BalanceSurplus, vm.CurrentStep);
            vm.NextStep();
            vm.NextStep();
            Assert.Equal(LoanClosingVM.ClosingSteps.Complete, vm.CurrentStep);
            vm.Finish();

            loan = portfolio.Read<Loan>(loan.LoanID);
            Assert.Equal(LoanClosedStatuses.Satisfied, loan.Closed);
            Assert.Equal(new DateTime(2024, 3, 5), loan.ClosedDate);
            Assert.Equal(0, loan.ChargeOffAmount);
            Assert.Equal(0, loan.OverallBalance, 2);
            var refund = portfolio.Matches<LoanAdjustment>(aa => aa.LoanID == loan.LoanID).Single();
            Assert.Equal(20, refund.Amount, 2);
            Assert.Equal(AccountType.Principal, refund.Account);
        }

        [Fact]
        public void ClosingALoanThatStillOwesChargesOffItsPrincipalUntilItIsReopened()
        {
            var loan = NewLoan(LoanType.Amortized, Jan1);
            Pay(loan, Feb1, 88.85);
            var vm = new LoanClosingVM(portfolio, loan) { ClosingDate = new DateTime(2024, 2, 10) };

            vm.NextStep();
            Assert.Equal(LoanClosingVM.ClosingSteps.Overview, vm.CurrentStep);
            Assert.Equal(921.15, vm.Principal, 2);
            Assert.Equal(LoanClosedStatuses.Unsatisfied, vm.ClosedStatus);
            vm.Finish();

            loan = portfolio.Read<Loan>(loan.LoanID);
            Assert.Equal(LoanClosedStatuses.Unsatisfied, loan.Closed);
            Assert.Equal(921.15, loan.ChargeOffAmount, 2);
            Assert.Equal(0, loan.PrincipalBalance, 2);

            // Re-opened from the Loan menu, it owes its principal again.
            StartWithLoanSelected(loan, edited => false).LoanMenuChoice.Execute("ReOpenLoan");
            loan = portfolio.Read<Loan>(loan.LoanID);
            Assert.Equal(LoanClosedStatuses.Open, loan.Closed);
            Assert.Equal(921.15, loan.PrincipalBalance, 2);
        }

        [Fact]
        public void RefinancingMakesANewLoanForTheOldBalanceAndPaysTheOldLoanOff()
        {
            DateTime start = DateTime.Today.AddMonths(-2);
            var old = NewLoan(LoanType.Amortized, start);
            var vm = new RefinanceCalculatorVM(new LoanData(portfolio, old));
            double payoff = CalculatorManager.GetCalculator(portfolio, old).GetPayoffQuote(DateTime.Today, false, false).TotalPayoff;
            Assert.Equal(payoff, vm.PayoffAmount, 2);
            Assert.True(payoff > 1000);

            vm.NewRate = 6;
            vm.Term = 24;
            vm.NewLoanAmount = payoff + 500;
            Assert.Equal(CalculatorManager.CalculatePaymentAmount(payoff + 500, 6, ScheduleTypes.Monthly, 24, DailyInterestModifier.Days365, 2, DailyInterestModifier.Days365), vm.NewPayment, 2);
            vm.Refinance();

            var loan = portfolio.Read<Loan>(vm.NewLoanID);
            Assert.True(loan.IsRefinance);
            Assert.Equal(LoanClosedStatuses.Open, loan.Closed);
            Assert.Equal(payoff + 500, loan.PrincipalBalance, 2);
            Assert.Equal(borrower.BorrowerID, portfolio.Matches<LoanBorrowerSetting>(bb => bb.LoanID == loan.LoanID).Single().BorrowerID);
            var principal = portfolio.Matches<LoanPrincipalSetting>(pp => pp.LoanID == loan.LoanID).OrderBy(pp => pp.PrincipalAmount).ToArray();
            Assert.Equal(new[] { 500, payoff }, principal.Select(pp => Math.Round(pp.PrincipalAmount, 2)));
            Assert.Equal(RefinanceCalculatorVM.PayoffDescription, principal[1].Description);
            var payment = portfolio.Matches<LoanPaymentSetting>(pp => pp.LoanID == loan.LoanID).Single();
            Assert.Equal(24, payment.OccurrenceCount);
            Assert.Equal(vm.NewPayment, payment.PaymentAmount);

            old = portfolio.Read<Loan>(old.LoanID);
            Assert.Equal(0, old.OverallBalance, 2);
            Assert.Equal(PaymentTypes.Payoff, portfolio.Matches<Payment>(pp => pp.LoanID == old.LoanID).Single().PaymentType);
        }

        [Fact]
        public void MarkCurrentClearsWhatWasPastDueBeforeTheCurrentDueDate()
        {
            // Due on the 1st of three months since, none paid: two are past due on the third.
            var loan = NewLoan(LoanType.Amortized, DateTime.Today.AddMonths(-3).AddDays(-5));
            portfolio.calculateLoan(loan.LoanID);
            DateTime current = portfolio.Read<Loan>(loan.LoanID).CurrentDueDate;
            Assert.Equal(DateTime.Today.AddDays(-5), current);
            var vm = StartWithLoanSelected(loan, edited => false);

            vm.LoanMenuChoice.Execute("MarkCurrent");

            var reinstated = portfolio.Matches<LoanAdjustment>(aa => aa.LoanID == loan.LoanID).Single();
            Assert.Equal(AccountType.AmountDue, reinstated.Account);
            Assert.Equal(-177.70, reinstated.Amount, 2);
            Assert.Equal(current.AddDays(-1), reinstated.AdjustmentDate);
            loan = portfolio.Read<Loan>(loan.LoanID);
            Assert.Equal(current, loan.NextPaymentDue);
        }

        [Fact]
        public void ThePayoffChosenInTheCalculatorIsRecordedAndPaysTheLoanOff()
        {
            var loan = NewLoan(LoanType.AmortizedDailyInterest, Jan1);
            Pay(loan, Feb1, 88.85);
            portfolio.calculateLoan(loan.LoanID);
            double quoted = 0;
            var vm = StartWithLoanSelected(loan, edited =>
            {
                if (edited is PayoffCalculatorVM calculator)
                {
                    calculator.TargetPayoffDate = new DateTime(2024, 2, 20);
                    calculator.FollowUpAction = PayoffCalculatorVM.Actions.Payoff;
                    quoted = calculator.PayoffQuote.TotalPayoff;
                    return true;
                }
                return edited is PaymentDialogVM;
            });

            vm.LoanMenuChoice.Execute("PayoffCalculator");

            var payoff = portfolio.Matches<Payment>(pp => pp.LoanID == loan.LoanID && pp.PaymentType == PaymentTypes.Payoff).Single();
            Assert.Equal(new DateTime(2024, 2, 20), payoff.PaymentDate);
            // 921.34 left after Feb 1, with 19 days of interest on it at 12%/365 (5.76).
            Assert.Equal(927.10, quoted, 2);
            Assert.Equal(quoted, payoff.Amount, 2);
            loan = portfolio.Read<Loan>(loan.LoanID);
            Assert.Equal(0, loan.PrincipalBalance, 2);
            Assert.Equal(0, loan.OverallBalance, 2);
        }

        [Fact]
        public void TheQuoteSentFromTheCalculatorPrintsItsPayoffFigures()
        {
            var loan = NewLoan(LoanType.AmortizedDailyInterest, Jan1);
            Pay(loan, Feb1, 88.85);
            portfolio.calculateLoan(loan.LoanID);
            var template = StatementTests.TextTemplate(portfolio, TemplateType.PayoffQuote, "Payoff <PayoffAmount>, principal <PayoffPrincipalBalance>");
            string pdf = files.PathOf("quote.pdf");
            var vm = StartWithLoanSelected(loan, edited =>
            {
                if (edited is PayoffCalculatorVM calculator)
                {
                    calculator.TargetPayoffDate = new DateTime(2024, 2, 20);
                    calculator.FollowUpAction = PayoffCalculatorVM.Actions.SendQuote;
                    return true;
                }
                var print = (PrintTemplateVM)edited;
                print.SelectedTemplate = print.Templates.Single(tt => tt.TemplateID == template.TemplateID);
                print.SavePdf(pdf);
                return true;
            });

            vm.LoanMenuChoice.Execute("PayoffCalculator");

            string text = StatementTests.PdfText(File.ReadAllBytes(pdf), out int pages);
            Assert.Contains("Payoff $927.10, principal $921.34", text);
            Assert.Empty(portfolio.Matches<Payment>(pp => pp.LoanID == loan.LoanID && pp.PaymentType == PaymentTypes.Payoff));
        }

        [Fact]
        public void PushOnePaymentSkipsTheDuePaymentAndExtendsTheLoanByOne()
        {
            var loan = NewLoan(LoanType.Amortized, DateTime.Today.AddMonths(-1).AddDays(-5));
            portfolio.calculateLoan(loan.LoanID);
            loan = portfolio.Read<Loan>(loan.LoanID);
            DateTime due = DateTime.Today.AddDays(-5), next = due.AddMonths(1);
            Assert.Equal(due, loan.NextPaymentDue);
            Assert.Equal(88.85, loan.AmountDue, 2);
            var vm = StartWithLoanSelected(loan, edited => false);

            vm.LoanMenuChoice.Execute("PushOnePayment");

            Assert.Contains("Push the payment on " + due.ToShortDateString() + " back to " + next.ToShortDateString() + " and extend the loan by one payment?", shown);
            var details = new LoanData(portfolio, loan.LoanID);
            Assert.Equal(13, details.DueDates.Count);
            loan = portfolio.Read<Loan>(loan.LoanID);
            Assert.Equal(next, loan.NextPaymentDue);
            Assert.Equal(0, loan.AmountDue, 2);
        }
    }
}
