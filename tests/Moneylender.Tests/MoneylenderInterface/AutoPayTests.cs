using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using AutoPayIntercom;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Moneylender.Tests.MoneylenderEntities3;
using Xunit;
using AddPaymentPage = global::MoneylenderInterface.Interop.AutoPay.AddPaymentPage;
using AutoPayEnrollVM = global::MoneylenderInterface.Portfolio.AutoPayEnrollVM;
using AutoPayWindowVM = global::MoneylenderInterface.Interop.AutoPay.AutoPayWindowVM;
using Overview = global::MoneylenderInterface.Interop.AutoPay.Overview;
using ReadyToEnroll = global::MoneylenderInterface.Interop.AutoPay.ReadyToEnroll;
using Common = global::MoneylenderInterface.Common;

namespace Moneylender.Tests.MoneylenderInterface
{
    /// <summary>
    /// AutoPay through its screens' view models, against the AutoPay stand-in the AutoPay tests start.
    /// </summary>
    [Collection("Portfolio files")]
    public sealed class AutoPayTests : IDisposable
    {
        readonly PortfolioFiles files = new PortfolioFiles();
        readonly List<string> shown = new List<string>();

        public AutoPayTests()
        {
            global::Moneylender.Tests.AutoPayIntercom.EnrolledPortfolio.Server.AddMember("ui@example.com", "pw");
            Common.Prompt = (text, caption, askYesNo) => { shown.Add(text); return true; };
        }

        public void Dispose() => files.Dispose();

        [Fact]
        public void ThePortfolioIsEnrolledWithTheLendersAutoPayAccount()
        {
            var portfolio = files.Open("autopay-ui.mlp3");
            var vm = new AutoPayEnrollVM(portfolio) { EmailAddress = "ui@example.com", Password = "wrong" };
            bool closed = false;
            vm.DialogOK += (sender, e) => closed = true;

            vm.AutoPayCommand.Execute("EnrollPortfolio");
            Assert.StartsWith("Unknown Email/Password", shown[0]);
            Assert.False(vm.Enrolled || closed);

            vm.Password = "pw";
            vm.AutoPayCommand.Execute("EnrollPortfolio");
            Assert.Equal("AutoPay was successfully enabled on this portfolio.", shown[1]);
            Assert.True(vm.Enrolled && closed);
            Assert.True(portfolio.PortfolioSettings.EnableAutoPay);
            portfolio.Close();
        }

        static void WaitFor(Func<bool> condition)
        {
            var until = DateTime.Now.AddSeconds(30);
            while (!condition() && DateTime.Now < until)
                Thread.Sleep(50);
            Assert.True(condition());
        }

        [Fact]
        public void ALoanIsEnrolledAndAPaymentIsScheduledFromTheBorrowersBankAccount()
        {
            var portfolio = files.Open("autopay-loan.mlp3");
            Assert.Equal(EnrollmentResponse.SuccessNeedR2, portfolio.AutoPayEnrollPortfolio("ui@example.com", "pw"));
            var borrower = new Borrower { BorrowerID = Guid.NewGuid(), FirstName = "Ann", LastName = "Lee", EmailAddress = "ann@example.com", DayPhone = "(555) 987-6543", MailingAddress = "1 Main St", MailingCity = "Springfield", MailingState = "IL", MailingPostalCode = "62701" };
            var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
            portfolio.Write(borrower);
            portfolio.Write(lender);
            var loan = PortfolioFiles.AddLoan(portfolio, borrower, lender, "AP-1");

            var vm = new AutoPayWindowVM(new LoanData(portfolio, loan.LoanID), null);
            Assert.IsType<ReadyToEnroll>(vm.CurrentContent);
            // Pages shown since; the window loads the loan from the service in the background and
            // then shows its overview.
            int pages = 0;
            vm.PropertyChanged += (sender, e) => { if (e.PropertyName == "CurrentContent") Interlocked.Increment(ref pages); };
            Assert.Equal(new[] { "1 Main St" }, vm.IdentifierOptions);
            vm.SelectedIdentifier = "1 Main St";
            vm.DoSomething.Execute("enable");
            Assert.True(portfolio.Read<Loan>(loan.LoanID).AutoPaymentEnabled);
            Assert.Equal("1 Main St", portfolio.Read<Loan>(loan.LoanID).AutoPayIdentification);
            WaitFor(() => pages >= 1);
            Assert.True(vm.CurrentContent is Overview && vm.ReadyToManage);

            vm.DoSomething.Execute("newBankAccount");
            vm.SignedAuthorization = true;
            vm.AccountHolder = "Ann Lee";
            vm.RoutingNumber = "021000021";
            vm.BankAccountNumber = "0001-2345-6789";
            vm.DoSomething.Execute("addBank");
            Assert.Equal("", vm.BankInfoErrors);
            WaitFor(() => pages >= 4);

            vm.DoSomething.Execute("AutoPayNew");
            Assert.IsType<AddPaymentPage>(vm.CurrentContent);
            vm.SelectedPaymentMethod = vm.PaymentMethods.Single();
            vm.PaymentAmount = 250;
            vm.PaymentDate = DateTime.Today.AddDays(3);
            vm.DoSomething.Execute("savePayment");
            // The window goes home and reloads the loan's payments from the AutoPay service.
            WaitFor(() => pages >= 7);
            Assert.IsType<Overview>(vm.CurrentContent);
            Assert.Contains(vm.Payments, payment => payment.Amount == 250 && payment.Date == DateTime.Today.AddDays(3));
            vm.Dispose();
            portfolio.Close();
        }
    }
}
