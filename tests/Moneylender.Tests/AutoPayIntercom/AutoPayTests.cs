using System;
using System.Collections.Generic;
using System.Linq;
using AutoPayIntercom;
using Evlatia.Scheduling;
using Nyx.Network;
using Xunit;
using Client = AutoPayIntercom.AutoPayClient;
using NyxClient = Nyx.Network.AutoPayClient;

namespace Moneylender.Tests.AutoPayIntercom
{
    /// <summary>
    /// A portfolio enrolled with the AutoPay stand-in (started once, on 127.0.0.1, with AUTOPAY_SERVER
    /// pointing at it), and an AutoPay task identified with it.
    /// </summary>
    public sealed class EnrolledPortfolio : IDisposable
    {
        public static readonly AutoPayServer.AutoPayServer Server = Start();

        static AutoPayServer.AutoPayServer Start()
        {
            var server = new AutoPayServer.AutoPayServer(0);
            Environment.SetEnvironmentVariable("AUTOPAY_SERVER", "127.0.0.1:" + server.Endpoint.Port);
            server.AddMember("member@example.com", "approved");
            return server;
        }

        public readonly Guid ID = Guid.NewGuid();
        public readonly byte[] Key;
        public readonly AutoPayTask Task = new AutoPayTask();
        private readonly NyxConnection connection = new NyxConnection();
        public AutoPayBorrower Borrower;
        public AutoPayLoan Loan;
        public Guid Method;

        public EnrolledPortfolio()
        {
            GC.KeepAlive(Server);
            using (var client = new Client(ID, null))
                Assert.Equal(EnrollmentResponse.SuccessNeedR2, client.Enroll("member@example.com", "approved", out Key));
            connection.Connect(AutoPayTask.AutoPayEndpoint);
            connection.RegisterService(Task);
            Assert.Equal(IdentifyPortfolioResponses.Identified, Task.IdentifyPortfolio(ID, Key));
        }

        /// <summary>Pushes a borrower with a bank account, a lender and their loan.</summary>
        public EnrolledPortfolio WithLoan()
        {
            Borrower = new AutoPayBorrower { BorrowerID = Guid.NewGuid(), PortfolioID = ID, FirstName = "Ann", LastName = "Lee" };
            var lender = new AutoPayLender { LenderID = Guid.NewGuid(), PortfolioID = ID, Company = "Lender" };
            Loan = new AutoPayLoan { LoanID = Guid.NewGuid(), PortfolioID = ID, BorrowerID = Borrower.BorrowerID, LenderID = lender.LenderID };
            Task.SendBorrower(Borrower);
            Task.SendLender(lender);
            Assert.Equal(AddPaymentResponses.Success, Task.SendLoan(Loan));
            Assert.True(Task.SendBankAccount(Account("021000021")));
            Method = Task.GetPaymentMethods(Borrower.BorrowerID).Single().MethodID;
            return this;
        }

        public BankAccountInfo Account(string routing) =>
            new BankAccountInfo { OwnerID = Borrower.BorrowerID, IsBorrower = true, AccountNumber = "0001-2345-6789", RoutingNumber = routing, AccountHolderName = "Ann Lee", BankIsChecking = true };

        public AddPaymentRequest Payment(double amount) =>
            new AddPaymentRequest { AutoPaymentID = Guid.NewGuid(), LoanID = Loan.LoanID, FundsSourceID = Method, PaymentAccountType = PaymentAccountType.BankAccount, Amount = amount, Date = DateTime.Today.AddDays(3), Description = "June" };

        public static readonly DateTime FirstOfMonth = DateTime.UtcNow.Date.AddDays(1 - DateTime.UtcNow.Day);

        public AddRecurrenceRequest Recurrence() =>
            new AddRecurrenceRequest { LoanID = Loan.LoanID, Amount = 250, FirstInstance = FirstOfMonth.AddMonths(-1), ScheduleType = ScheduleTypes.Monthly, FundsSourceID = Method, PaymentAccountType = PaymentAccountType.BankAccount };

        public void Dispose() => connection.Close();
    }

    public class AutoPayTests
    {
        [Fact]
        public void EnrolmentNeedsAnApprovedAccountAndGivesTheKeyThatIdentifies()
        {
            GC.KeepAlive(EnrolledPortfolio.Server);
            var id = Guid.NewGuid();
            byte[] key;
            using (var client = new Client(id, null))
            {
                Assert.Equal(EnrollmentResponse.BadLogin, client.Enroll("member@example.com", "guessed", out key));
                Assert.Null(key);
                Assert.Equal(EnrollmentResponse.SuccessNeedR2, client.Enroll("member@example.com", "approved", out key));
            }
            using (var client = new Client(id, key))
                Assert.True(client.EnsureConnected());
        }

        [Fact]
        public void IdentifyRefusesAWrongKeyOrAnUnknownPortfolio()
        {
            using (var p = new EnrolledPortfolio())
            {
                byte[] wrong = p.Key.ToArray();
                wrong[0] ^= 1;
                Assert.Equal(IdentifyPortfolioResponses.BadToken, p.Task.IdentifyPortfolio(p.ID, wrong));
                Assert.Equal(IdentifyPortfolioResponses.NotFound, p.Task.IdentifyPortfolio(Guid.NewGuid(), p.Key));
                // Refused until identified again.
                Assert.Empty(p.Task.GetPaymentMethods(Guid.NewGuid()));
                using (var client = new Client(p.ID, wrong))
                    Assert.Equal(AddPaymentResponses.Failure, client.AddLender(new AutoPayLender { LenderID = Guid.NewGuid(), PortfolioID = p.ID }));
            }
        }

        [Fact]
        public void PushedBorrowerAndLenderCompleteTheLoan()
        {
            using (var p = new EnrolledPortfolio())
            using (var client = new Client(p.ID, p.Key))
            {
                var borrower = new AutoPayBorrower { BorrowerID = Guid.NewGuid(), PortfolioID = p.ID, Email = "ann@example.com" };
                var lender = new AutoPayLender { LenderID = Guid.NewGuid(), PortfolioID = p.ID, TaxID = "12-3456789" };
                var loan = new AutoPayLoan { LoanID = Guid.NewGuid(), PortfolioID = p.ID, BorrowerID = borrower.BorrowerID, LenderID = lender.LenderID };
                Assert.Equal(AddPaymentResponses.NeedBorrower | AddPaymentResponses.NeedLender, client.AddLoan(loan));
                Assert.Equal(AddPaymentResponses.Success, client.AddBorrower(borrower));
                Assert.Equal(AddPaymentResponses.Success, client.AddLender(lender));
                Assert.Equal(AddPaymentResponses.Success, client.AddLoan(loan));
                Assert.Equal(AddPaymentResponses.Invalid, client.AddBorrower(new AutoPayBorrower { BorrowerID = Guid.NewGuid(), PortfolioID = Guid.NewGuid() }));
            }
        }

        [Fact]
        public void BankAccountBecomesThePayersPaymentMethod()
        {
            using (var p = new EnrolledPortfolio().WithLoan())
            using (var client = new Client(p.ID, p.Key))
            {
                Assert.False(p.Task.SendBankAccount(p.Account("021000022")));
                var method = client.GetPaymentMethods(p.Borrower.BorrowerID).Single();
                Assert.Equal(PaymentAccountType.BankAccount, method.AccountType);
                Assert.Equal("Checking ending 6789", method.DisplayName);
            }
        }

        [Fact]
        public void PaymentIsAddedAndCancelledOrMade()
        {
            using (var p = new EnrolledPortfolio().WithLoan())
            using (var client = new Client(p.ID, p.Key))
            {
                var payment = p.Payment(125.5);
                Assert.Equal(AddPaymentResponses.NeedLoan, p.Task.AddPayment(new AddPaymentRequest { AutoPaymentID = Guid.NewGuid(), LoanID = Guid.NewGuid(), Amount = 1 }));
                Assert.Equal(AddPaymentResponses.Invalid, p.Task.AddPayment(new AddPaymentRequest { AutoPaymentID = Guid.NewGuid(), LoanID = p.Loan.LoanID, FundsSourceID = Guid.NewGuid(), Amount = 1 }));
                Assert.Equal(AddPaymentResponses.Success, p.Task.AddPayment(payment));
                Assert.True(client.DeletePayment(payment.AutoPaymentID));
                Assert.False(client.DeletePayment(payment.AutoPaymentID));

                var made = p.Payment(80);
                p.Task.AddPayment(made);
                Assert.Equal(AutoPaymentStatus.Processing, p.Task.MakePayment(made.AutoPaymentID));
                Assert.False(client.DeletePayment(made.AutoPaymentID));
            }
        }

        [Fact]
        public void RecurrenceIsAddedAndCancelled()
        {
            using (var p = new EnrolledPortfolio().WithLoan())
            {
                Assert.False(p.Task.AddRecurrence(new AddRecurrenceRequest { LoanID = Guid.NewGuid(), Amount = 250, FundsSourceID = p.Method }));
                Assert.True(p.Task.AddRecurrence(p.Recurrence()));
                RecurrenceSettings recurrence = p.Task.GetPortfolioStatus(p.Loan.LoanID).Recurrence;
                Assert.Equal(ScheduleTypes.Monthly, recurrence.ScheduleType);
                Assert.Equal(DateTime.UtcNow.Day == 1 ? EnrolledPortfolio.FirstOfMonth : EnrolledPortfolio.FirstOfMonth.AddMonths(1), recurrence.NextInstance);
                Assert.True(p.Task.CancelRecurrence(p.Loan.LoanID));
                Assert.Null(p.Task.GetPortfolioStatus(p.Loan.LoanID).Recurrence);
                Assert.False(p.Task.CancelPrecalculatedRecurrence(p.Loan.LoanID));
            }
        }

        [Fact]
        public void StatusChangesAreListedSinceTheSyncToken()
        {
            using (var p = new EnrolledPortfolio().WithLoan())
            using (var client = new NyxClient(p.ID, p.Key))
            {
                var payment = p.Payment(60);
                p.Task.AddPayment(payment);
                byte[] token;
                var first = client.GetPaymentStatusUpdates(DateTime.MinValue, out token).Single();
                Assert.Equal(new object[] { payment.AutoPaymentID, p.Loan.LoanID, 60.0, AutoPaymentStatus.Pending }, new object[] { first.AutoPayItemID, first.LoanID, first.Amount, first.Status });

                p.Task.MakePayment(payment.AutoPaymentID);
                var since = client.GetPaymentStatusUpdates(new DateTime(BitConverter.ToInt64(token, 0)), out token);
                Assert.Equal(AutoPaymentStatus.Processing, since.Single().Status);
                Assert.Empty(client.GetPaymentStatusUpdates(new DateTime(BitConverter.ToInt64(token, 0)), out token));
            }
        }

        [Fact]
        public void LoanDigestHoldsTheBorrowersStandingAndThePayments()
        {
            using (var p = new EnrolledPortfolio().WithLoan())
            {
                var payment = p.Payment(99.99);
                p.Task.AddPayment(payment);
                var digest = p.Task.GetPortfolioStatus(p.Loan.LoanID);
                Assert.True(digest.BorrowerStatus.IsActive);
                Assert.InRange(digest.BorrowerStatus.LastInvite, DateTime.Now.AddMinutes(-1), DateTime.Now);
                Assert.Null(digest.Recurrence);
                var listed = digest.Payments.Single();
                Assert.Equal(new object[] { payment.AutoPaymentID, 99.99, payment.Date, AutoPaymentStatus.Pending }, new object[] { listed.AutoPayID, listed.Amount, listed.Date, listed.Status });
                Assert.Null(p.Task.GetPortfolioStatus(Guid.NewGuid()));
            }
        }

        [Fact]
        public void LoanIsRemovedPaymentAcknowledgedAndPortfolioUnenrolled()
        {
            using (var p = new EnrolledPortfolio().WithLoan())
            using (var client = new Client(p.ID, p.Key))
            using (var nyxClient = new NyxClient(p.ID, p.Key))
            {
                var payment = p.Payment(10);
                p.Task.AddPayment(payment);
                byte[] token;
                Assert.True(client.AcknowledgePayment(payment.AutoPaymentID));
                Assert.Empty(client.GetPaymentUpdates(DateTime.MinValue, out token));

                Assert.True(nyxClient.RemovePaymentMethod(p.Method));
                Assert.Empty(nyxClient.GetPaymentMethods(p.Borrower.BorrowerID));
                Assert.True(nyxClient.RemoveLoan(p.Loan.LoanID));
                Assert.Equal(AddPaymentResponses.NeedLoan, p.Task.AddPayment(p.Payment(10)));

                Assert.False(p.Task.Unenroll(Guid.NewGuid()));
                Assert.True(p.Task.Unenroll(p.ID));
                Assert.Equal(IdentifyPortfolioResponses.AutoPayDisabled, p.Task.IdentifyPortfolio(p.ID, p.Key));
                client.Dispose();
                Assert.False(client.EnsureConnected());
                Assert.Equal(IdentifyPortfolioResponses.AutoPayDisabled, client.IdentifyPortfolioResponse);
            }
        }

        [Fact]
        public void EveryRecordTypeReadsBackAsWritten()
        {
            var serializer = new IntercomSerializer();
            var types = new[] { typeof(AddPaymentRequest), typeof(AddRecurrenceRequest), typeof(IntegrationStatus), typeof(AutoPayPaymentMethod), typeof(BankAccountInfo),
                typeof(AutoPayLoan), typeof(AutoPayLender), typeof(AutoPayBorrower), typeof(PaymentStatusUpdate), typeof(AutoPayPayment), typeof(RecurrenceSettings), typeof(PortfolioEnrollRequest) };
            foreach (var type in types)
            {
                object record = Activator.CreateInstance(type);
                int n = 0;
                foreach (var property in type.GetProperties())
                {
                    n++;
                    Type t = property.PropertyType;
                    property.SetValue(record, t == typeof(Guid) ? Guid.NewGuid() : t == typeof(string) ? "v" + n + (type == typeof(PortfolioEnrollRequest) ? "é" : "")
                        : t == typeof(double) ? n + 0.25 : t == typeof(DateTime) ? new DateTime(2024, 5, n, 10, 30, 0) : t == typeof(bool) ? (object)(n % 2 == 0)
                        : Enum.GetValues(t).Cast<object>().Last(v => Convert.ToInt32(v) != 255));
                }
                byte[] bytes = (byte[])typeof(IntercomSerializer).GetMethod("Serialize").MakeGenericMethod(type).Invoke(serializer, new[] { record });
                object back = typeof(IntercomSerializer).GetMethod("Deserialize").MakeGenericMethod(type).Invoke(serializer, new object[] { bytes });
                foreach (var property in type.GetProperties())
                    Assert.True(Equals(property.GetValue(record), property.GetValue(back)), type.Name + "." + property.Name);
            }
        }
    }
}
