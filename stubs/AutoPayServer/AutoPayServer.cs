// Stand-in for the AutoPay service (001 AutoPayTask, task 555), for tests and trials on this machine. A
// server on 127.0.0.1 over the product's network framework (Nyx.Server.MultitaskServer) that answers every
// command AutoPayTask sends, with the 001 records and IntercomSerializer, from what it was sent. It keeps
// in memory the portfolios with their keys, borrowers, lenders, loans, payment methods, payments,
// recurrences and payment status changes. Nothing is charged or paid: a payment only changes status.
//   Enrolment needs an account the maker's store has approved for AutoPay; the stand-in knows none until a
//   test's own call (AddMember) adds one, so by itself it refuses every enrolment (BadLogin).
//   Identify checks protocol version, portfolio, signature and key; every other command, except enrolment
//   and keepalive, is refused ([0]) until the connection has identified an enrolled portfolio.
//   Keepalive answers the sync token: 8 bytes, the time stamp (UTC ticks) that the next status changes
//   will come after; GetUpdates(since) lists the changes stamped after since, until acknowledged.
// Start: mono AutoPayServer.exe [port] (default 18049), then set AUTOPAY_SERVER to the address it prints.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using AutoPayIntercom;
using Evlatia;
using Evlatia.Network;
using Evlatia.Scheduling;
using Nyx.Server;

namespace AutoPayServer
{
    public class AutoPayServer : IDisposable
    {
        class Portfolio
        {
            public Guid ID;
            public string Member;
            public byte[] Key;
            public bool Enrolled;
            public Dictionary<Guid, AutoPayBorrower> Borrowers = new Dictionary<Guid, AutoPayBorrower>();
            public Dictionary<Guid, DateTime> Invites = new Dictionary<Guid, DateTime>();
            public Dictionary<Guid, AutoPayLender> Lenders = new Dictionary<Guid, AutoPayLender>();
            public Dictionary<Guid, AutoPayLoan> Loans = new Dictionary<Guid, AutoPayLoan>();
            public Dictionary<Guid, KeyValuePair<Guid, AutoPayPaymentMethod>> Methods = new Dictionary<Guid, KeyValuePair<Guid, AutoPayPaymentMethod>>();
            public Dictionary<Guid, AddPaymentRequest> Payments = new Dictionary<Guid, AddPaymentRequest>();
            public Dictionary<Guid, AutoPaymentStatus> Statuses = new Dictionary<Guid, AutoPaymentStatus>();
            public Dictionary<Guid, AddRecurrenceRequest> Recurrences = new Dictionary<Guid, AddRecurrenceRequest>();
            public List<KeyValuePair<long, PaymentStatusUpdate>> Changes = new List<KeyValuePair<long, PaymentStatusUpdate>>();
        }

        readonly MultitaskServer server;
        readonly object sync = new object();
        readonly Dictionary<string, string> members = new Dictionary<string, string>();
        readonly Dictionary<Guid, Portfolio> portfolios = new Dictionary<Guid, Portfolio>();
        readonly IntercomSerializer serializer = new IntercomSerializer();
        long lastStamp;

        public IPEndPoint Endpoint => server.LocalEndpoint;

        public AutoPayServer(int port)
        {
            server = new MultitaskServer(IPAddress.Loopback, port);
            server.RegisterTask(AutoPayTask.AutoPayTaskId, connection => new Session(this));
            server.Start();
        }

        /// <summary>An account the maker's store has approved for AutoPay (for tests only).</summary>
        public void AddMember(string userName, string password)
        {
            lock (sync)
                members[userName] = password;
        }

        public static void Main(string[] args)
        {
            using (var server = new AutoPayServer(args.Length > 0 ? int.Parse(args[0]) : AutoPayTask.AutoPayPort))
            {
                Console.WriteLine("AutoPay stand-in at " + server.Endpoint + " (set AUTOPAY_SERVER to it); Enter stops.");
                Console.ReadLine();
            }
        }

        public void Dispose() => server.Stop();

        /// <summary>A time stamp later than every one given before.</summary>
        long Stamp() => lastStamp = Math.Max(DateTime.UtcNow.Ticks, lastStamp + 1);

        void SetStatus(Portfolio portfolio, AddPaymentRequest payment, AutoPaymentStatus status)
        {
            portfolio.Statuses[payment.AutoPaymentID] = status;
            portfolio.Changes.Add(new KeyValuePair<long, PaymentStatusUpdate>(Stamp(), new PaymentStatusUpdate
            {
                NoticeID = Guid.NewGuid(), LoanID = payment.LoanID, AutoPayItemID = payment.AutoPaymentID,
                Amount = payment.Amount, Date = payment.Date, Status = status,
            }));
        }

        /// <summary>The records a loan needs and the service lacks.</summary>
        static AddPaymentResponses Needs(Portfolio portfolio, AutoPayLoan loan)
        {
            if (loan == null)
                return AddPaymentResponses.NeedLoan;
            return (portfolio.Borrowers.ContainsKey(loan.BorrowerID) ? 0 : AddPaymentResponses.NeedBorrower)
                | (portfolio.Lenders.ContainsKey(loan.LenderID) ? 0 : AddPaymentResponses.NeedLender);
        }

        static bool IsRoutingNumber(string number) => number != null && number.Length == 9 && number.All(char.IsDigit)
            && (3 * (number[0] + number[3] + number[6] - 3 * '0') + 7 * (number[1] + number[4] + number[7] - 3 * '0') + (number[2] + number[5] + number[8] - 3 * '0')) % 10 == 0;

        static DateTime NextInstance(AddRecurrenceRequest recurrence)
        {
            var schedule = new Schedule { ScheduleType = recurrence.ScheduleType, FirstInstance = recurrence.FirstInstance, NoEnd = ScheduleEndTypes.NoEnd };
            DateTime today = DateTime.UtcNow.Date;
            return ScheduleManager.GetOccurrences(schedule, today.AddYears(3)).Where(d => d >= today).DefaultIfEmpty(DateTime.MinValue).First();
        }

        /// <summary>The AutoPay task of one connection; it remembers the portfolio identified on it.</summary>
        class Session : MultitaskHandler
        {
            static readonly byte[] Refused = { 0 };
            static readonly byte[] Done = { 1 };
            readonly AutoPayServer owner;
            Portfolio portfolio;

            public Session(AutoPayServer owner) : base(MultitaskRoles.Server)
            {
                this.owner = owner;
            }

            public override short TaskType => AutoPayTask.AutoPayTaskId;

            public override byte[] ServerHandleData(byte[] data)
            {
                var command = (AutoPayCommand)data[0];
                byte[] body = data.Skip(1).ToArray();
                lock (owner.sync)
                {
                    switch (command)
                    {
                        case AutoPayCommand.Identify:
                            return new[] { (byte)Identify(body) };
                        case AutoPayCommand.EnrollPortfolio:
                            return Enroll(owner.serializer.Deserialize<PortfolioEnrollRequest>(body));
                        case AutoPayCommand.Keepalive:
                            return BitConverter.GetBytes(owner.Stamp());
                    }
                    if (portfolio == null || !portfolio.Enrolled)
                        return Refused;
                    Guid id = body.Length >= 16 ? new Guid(body.Take(16).ToArray()) : Guid.Empty;
                    switch (command)
                    {
                        case AutoPayCommand.Borrower:
                            var borrower = owner.serializer.Deserialize<AutoPayBorrower>(body);
                            if (borrower.PortfolioID != portfolio.ID)
                                return new[] { (byte)AddPaymentResponses.Invalid };
                            portfolio.Borrowers[borrower.BorrowerID] = borrower;
                            // The service invites a borrower it has not heard of before.
                            if (!portfolio.Invites.ContainsKey(borrower.BorrowerID))
                                portfolio.Invites[borrower.BorrowerID] = DateTime.UtcNow;
                            return new[] { (byte)AddPaymentResponses.Success };
                        case AutoPayCommand.Lender:
                            var lender = owner.serializer.Deserialize<AutoPayLender>(body);
                            if (lender.PortfolioID != portfolio.ID)
                                return new[] { (byte)AddPaymentResponses.Invalid };
                            portfolio.Lenders[lender.LenderID] = lender;
                            return new[] { (byte)AddPaymentResponses.Success };
                        case AutoPayCommand.Loan:
                            var loan = owner.serializer.Deserialize<AutoPayLoan>(body);
                            if (loan.PortfolioID != portfolio.ID)
                                return new[] { (byte)AddPaymentResponses.Invalid };
                            AddPaymentResponses needs = Needs(portfolio, loan);
                            if (needs == 0)
                                portfolio.Loans[loan.LoanID] = loan;
                            return new[] { (byte)(needs == 0 ? AddPaymentResponses.Success : needs) };
                        case AutoPayCommand.AddPayment:
                            return new[] { (byte)AddPayment(owner.serializer.Deserialize<AddPaymentRequest>(body)) };
                        case AutoPayCommand.MakePayment:
                            return Move(id, AutoPaymentStatus.Processing) ? new[] { (byte)AutoPaymentStatus.Processing }
                                : portfolio.Statuses.ContainsKey(id) ? new[] { (byte)portfolio.Statuses[id] } : new byte[0];
                        case AutoPayCommand.DeletePayment:
                            return Move(id, AutoPaymentStatus.Cancelled) ? Done : Refused;
                        case AutoPayCommand.AcknowledgePayment:
                            return portfolio.Changes.RemoveAll(c => c.Value.AutoPayItemID == id) > 0 ? Done : Refused;
                        case AutoPayCommand.Status:
                            long since = BitConverter.ToInt64(body, 0);
                            return owner.serializer.SerializeList(portfolio.Changes.Where(c => c.Key > since).Select(c => c.Value).ToList());
                        case AutoPayCommand.GetPortfolioStatus:
                            return Digest(id);
                        case AutoPayCommand.AddRecurrence:
                            var recurrence = owner.serializer.Deserialize<AddRecurrenceRequest>(body);
                            if (Needs(portfolio, portfolio.Loans.TryGetValue(recurrence.LoanID, out loan) ? loan : null) != 0
                                || !IsMethodOf(recurrence.FundsSourceID, loan.BorrowerID) || (recurrence.Amount <= 0 && !recurrence.PayAmountDue))
                                return Refused;
                            portfolio.Recurrences[recurrence.LoanID] = recurrence;
                            return Done;
                        case AutoPayCommand.CancelRecurrence:
                        case AutoPayCommand.CancelPrecalculatedRecurrence:
                            return portfolio.Recurrences.Remove(id) ? Done : Refused;
                        case AutoPayCommand.GetPaymentMethods:
                            return owner.serializer.SerializeList(portfolio.Methods.Values.Where(m => m.Key == id).Select(m => m.Value).ToList());
                        case AutoPayCommand.SendBankAccount:
                            return new[] { (byte)AddBankAccount(owner.serializer.Deserialize<BankAccountInfo>(body)) };
                        case AutoPayCommand.RemovePaymentMethod:
                            return portfolio.Methods.Remove(id) ? Done : Refused;
                        case AutoPayCommand.RemoveLoan:
                            portfolio.Recurrences.Remove(id);
                            return portfolio.Loans.Remove(id) ? Done : Refused;
                        case AutoPayCommand.Unenroll:
                            if (id != portfolio.ID)
                                return Refused;
                            portfolio.Enrolled = false;
                            portfolio = null;
                            return Done;
                        default:
                            return Refused;
                    }
                }
            }

            /// <summary>Body: portfolio id (16), Int32 protocol version, key, MD5 of id and key (16).</summary>
            IdentifyPortfolioResponses Identify(byte[] body)
            {
                portfolio = null;
                if (body.Length < 36)
                    return IdentifyPortfolioResponses.NotFound;
                if (BitConverter.ToInt32(body, 16) != AutoPayTask.ProtocolVersion)
                    return IdentifyPortfolioResponses.VersionMismatch;
                Portfolio found;
                if (!owner.portfolios.TryGetValue(new Guid(body.Take(16).ToArray()), out found))
                    return IdentifyPortfolioResponses.NotFound;
                if (!found.Enrolled)
                    return IdentifyPortfolioResponses.AutoPayDisabled;
                byte[] key = body.Skip(20).Take(body.Length - 36).ToArray();
                if (!TextFunctions.QNRLHSSDCXVNBTKLMWCG(body.Take(16).Concat(key).ToArray()).SequenceEqual(body.Skip(body.Length - 16)))
                    return IdentifyPortfolioResponses.BadHash;
                if (!key.SequenceEqual(found.Key))
                    return IdentifyPortfolioResponses.BadToken;
                portfolio = found;
                return IdentifyPortfolioResponses.Identified;
            }

            /// <summary>A new key for the portfolio, after the SuccessNeedR2 byte.</summary>
            byte[] Enroll(PortfolioEnrollRequest request)
            {
                string password;
                if (request.UserName == null || !owner.members.TryGetValue(request.UserName, out password) || password != request.Password)
                    return new[] { (byte)EnrollmentResponse.BadLogin };
                Portfolio enrolled;
                if (!owner.portfolios.TryGetValue(request.PortfolioID, out enrolled))
                    owner.portfolios[request.PortfolioID] = enrolled = new Portfolio { ID = request.PortfolioID, Member = request.UserName };
                else if (enrolled.Member != request.UserName)
                    return new[] { (byte)EnrollmentResponse.PortfolioFail };
                enrolled.Enrolled = true;
                enrolled.Key = Guid.NewGuid().ToByteArray().Concat(Guid.NewGuid().ToByteArray()).ToArray();
                return new[] { (byte)EnrollmentResponse.SuccessNeedR2 }.Concat(enrolled.Key).ToArray();
            }

            bool IsMethodOf(Guid method, Guid owner) => portfolio.Methods.ContainsKey(method) && portfolio.Methods[method].Key == owner;

            AddPaymentResponses AddPayment(AddPaymentRequest request)
            {
                AutoPayLoan loan;
                AddPaymentResponses needs = Needs(portfolio, portfolio.Loans.TryGetValue(request.LoanID, out loan) ? loan : null);
                if (needs != 0)
                    return needs;
                if (request.AutoPaymentID == Guid.Empty || portfolio.Payments.ContainsKey(request.AutoPaymentID)
                    || request.Amount <= 0 || !IsMethodOf(request.FundsSourceID, loan.BorrowerID))
                    return AddPaymentResponses.Invalid;
                portfolio.Payments[request.AutoPaymentID] = request;
                owner.SetStatus(portfolio, request, AutoPaymentStatus.Pending);
                return AddPaymentResponses.Success;
            }

            /// <summary>Moves a payment that has not been made yet to the status given.</summary>
            bool Move(Guid payment, AutoPaymentStatus status)
            {
                AutoPaymentStatus current;
                if (!portfolio.Statuses.TryGetValue(payment, out current) || (current != AutoPaymentStatus.Pending && current != AutoPaymentStatus.NotSubmitted))
                    return false;
                owner.SetStatus(portfolio, portfolio.Payments[payment], status);
                return true;
            }

            EnrollBankAccountResponses AddBankAccount(BankAccountInfo account)
            {
                bool known = account.IsBorrower ? portfolio.Borrowers.ContainsKey(account.OwnerID) : portfolio.Lenders.ContainsKey(account.OwnerID);
                string number = TextFunctions.NormalizeDigits(account.AccountNumber);
                if (!known || number.Length < 4 || !IsRoutingNumber(account.RoutingNumber))
                    return EnrollBankAccountResponses.Failure;
                var method = new AutoPayPaymentMethod
                {
                    MethodID = Guid.NewGuid(), AccountType = PaymentAccountType.BankAccount,
                    DisplayName = (account.BankIsChecking ? "Checking" : "Savings") + " ending " + number.Substring(number.Length - 4),
                };
                portfolio.Methods[method.MethodID] = new KeyValuePair<Guid, AutoPayPaymentMethod>(account.OwnerID, method);
                return EnrollBankAccountResponses.SuccessNow;
            }

            /// <summary>
            /// The loan's digest: its borrower's standing, its recurrence (length 0 for none) and its
            /// payments, each record after its Int32 length; [0] for a loan the service does not hold.
            /// </summary>
            byte[] Digest(Guid loanId)
            {
                AutoPayLoan loan;
                if (!portfolio.Loans.TryGetValue(loanId, out loan))
                    return Refused;
                var reply = new ByteBuffer();
                DateTime invited;
                portfolio.Invites.TryGetValue(loan.BorrowerID, out invited);
                byte[] standing = owner.serializer.Serialize(new IntegrationStatus { IsActive = portfolio.Methods.Values.Any(m => m.Key == loan.BorrowerID), LastInvite = invited });
                reply.Append(standing.Length);
                reply.Append(standing);
                AddRecurrenceRequest recurrence;
                byte[] settings = new byte[0];
                if (portfolio.Recurrences.TryGetValue(loanId, out recurrence))
                    settings = owner.serializer.Serialize(new RecurrenceSettings
                    {
                        Amount = recurrence.Amount, FirstInstance = recurrence.FirstInstance, NextInstance = NextInstance(recurrence),
                        ScheduleType = recurrence.ScheduleType, PayAmountDue = recurrence.PayAmountDue, CapAmount = recurrence.PaymentCap, IsCapped = recurrence.IsCapped,
                    });
                reply.Append(settings.Length);
                reply.Append(settings);
                reply.Append(owner.serializer.SerializeList(portfolio.Payments.Values.Where(p => p.LoanID == loanId).Select(p => new AutoPayPayment
                {
                    AutoPayID = p.AutoPaymentID, Amount = p.Amount, Date = p.Date, Status = portfolio.Statuses[p.AutoPaymentID],
                }).ToList()));
                return reply.ToArray();
            }
        }
    }
}
