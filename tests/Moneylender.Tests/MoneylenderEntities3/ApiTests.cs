using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using Evlatia.Scheduling;
using MoneylenderEntities3;
using MoneylenderEntities3.Records;
using Newtonsoft.Json.Linq;
using Xunit;

namespace Moneylender.Tests.MoneylenderEntities3
{
    /// <summary>
    /// The HTTP API of a hosted portfolio (EnableApiAccess), called on 127.0.0.1.
    /// </summary>
    [Collection("Portfolio files")]
    public class ApiTests : IDisposable
    {
        private const UserPermissions ApiUser = UserPermissions.ApiLogin | UserPermissions.ApiRead | UserPermissions.ApiEdit |
            UserPermissions.ApiExecute | UserPermissions.ApiUpload | UserPermissions.ApiDownload;

        private readonly PortfolioFiles files = new PortfolioFiles();
        private readonly FilePortfolio portfolio;
        private readonly NetworkListener host;
        private readonly string api;
        private readonly Loan loan;

        public ApiTests()
        {
            portfolio = files.Open("api.mlp3");
            var settings = portfolio.PortfolioSettings;
            settings.NetworkPort = 0;
            settings.EnableApiAccess = true;
            var free = new TcpListener(IPAddress.Loopback, 0);
            free.Start();
            settings.ApiPort = ((IPEndPoint)free.LocalEndpoint).Port;
            free.Stop();
            portfolio.PortfolioSettings = settings;
            api = "http://127.0.0.1:" + settings.ApiPort;

            portfolio.Write(new NetworkUser { UserID = Guid.NewGuid(), LoginID = "robot", PassHash = PasswordHasher.Hash("gears"), Permissions = ApiUser });
            portfolio.Write(new NetworkUser { UserID = Guid.NewGuid(), LoginID = "clerk", PassHash = PasswordHasher.Hash("desk"), Permissions = UserPermissions.Login | UserPermissions.ApiLogin });
            var borrower = new Borrower { BorrowerID = Guid.NewGuid(), LastName = "Lee" };
            var lender = new Lender { LenderID = Guid.NewGuid(), Company = "First Lending" };
            portfolio.Write(borrower);
            portfolio.Write(lender);
            loan = PortfolioFiles.AddLoan(portfolio, borrower, lender, "API-1");

            host = new NetworkListener(portfolio);
            host.Start(null, files.PathOf("logs"));
        }

        public void Dispose()
        {
            host.Stop();
            portfolio.Close();
            files.Dispose();
        }

        private string Call(string pathAndQuery, string body = null)
        {
            var request = (HttpWebRequest)WebRequest.Create(api + pathAndQuery);
            request.Timeout = 15000;
            if (body != null)
            {
                request.Method = "POST";
                byte[] data = Encoding.UTF8.GetBytes(body);
                using (var stream = request.GetRequestStream())
                    stream.Write(data, 0, data.Length);
            }
            using (var response = request.GetResponse())
            using (var reader = new StreamReader(response.GetResponseStream()))
                return reader.ReadToEnd();
        }

        private string Login(string user, string password)
        {
            var reply = JObject.Parse(Call("/login?user=" + user + "&password=" + password));
            Assert.True(reply.Value<bool>("success"));
            return reply.Value<string>("token");
        }

        [Fact]
        public void AnAccessTokenListsAndReadsLoansAndARequestWithoutOneIsRefused()
        {
            Assert.False(JObject.Parse(Call("/login?user=robot&password=wrong")).Value<bool>("success"));
            string token = Login("robot", "gears");

            var loans = JArray.Parse(Call("/records/loan/all?token=" + token));
            Assert.Equal("API-1", loans.Single().Value<string>("AccountNumber"));
            var read = JObject.Parse(Call("/records/loan/read?token=" + token + "&id=" + loan.LoanID));
            Assert.Equal(loan.LoanID, Guid.Parse(read.Value<string>("LoanID")));

            portfolio.Write(new QuickNote { QuicknoteID = Guid.NewGuid(), LoanID = loan.LoanID, NoteDate = new DateTime(2024, 1, 10), Title = "called" });
            portfolio.Write(new QuickNote { QuicknoteID = Guid.NewGuid(), LoanID = loan.LoanID, NoteDate = new DateTime(2024, 3, 10), Title = "visited" });
            var later = JArray.Parse(Call("/records/quicknote/search?token=" + token, "{ \"field\": \"NoteDate\", \"comparison\": \"Greater\", \"value\": \"2024-02-01\" }"));
            Assert.Equal("visited", later.Single().Value<string>("Title"));

            Assert.StartsWith("<html>", Call("/records/loan/all"));
            Assert.StartsWith("<html>", Call("/records/loan/all?token=" + token.Substring(1)));
            Assert.StartsWith("<html>", Call("/records/loan/all?token=" + Login("clerk", "desk")));
            Assert.StartsWith("<html>", Call("/records/networkuser/all?token=" + token));

            string log = File.ReadAllText(Path.Combine(files.PathOf("logs"), "Moneylender API Access Log " + DateTime.Today.ToString("yyyy-MM-dd") + ".log"));
            Assert.Contains("robot", log);
            Assert.DoesNotContain("gears", log);
            Assert.DoesNotContain(token, log);
        }

        [Fact]
        public void APayoffQuoteAndAPaymentAreCalculated()
        {
            var start = new DateTime(2024, 1, 1);
            var quoted = new Loan { LoanID = Guid.NewGuid(), AccountNumber = "API-2", LoanType = LoanType.Amortized, OriginationDate = start, GracePeriod = 10, DailyInterestModifier = DailyInterestModifier.Days365, PaymentCount = 12 };
            portfolio.Write(quoted);
            portfolio.Write(new LoanPrincipalSetting { LoanPrincipalID = Guid.NewGuid(), LoanID = quoted.LoanID, PrincipalAmount = 1000, DatePaid = start });
            portfolio.Write(new LoanInterestSetting { LoanInterestID = Guid.NewGuid(), LoanID = quoted.LoanID, Rate = 12, InterestType = LoanInterestTypes.AnnualRate, ScheduleType = ScheduleTypes.Monthly, FirstInstance = start });
            portfolio.Write(new LoanPaymentSetting { LoanPaymentID = Guid.NewGuid(), LoanID = quoted.LoanID, PaymentAmount = 88.85, PaymentMode = PaymentMode.FixedAmount, ScheduleType = ScheduleTypes.Monthly, FirstInstance = start.AddMonths(1), NoEnd = ScheduleEndTypes.OccurrenceCount, OccurrenceCount = 12 });
            portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = quoted.LoanID, PaymentDate = start.AddMonths(1), Amount = 88.85, PaymentType = PaymentTypes.Regular });
            portfolio.Write(new Payment { PaymentID = Guid.NewGuid(), LoanID = quoted.LoanID, PaymentDate = start.AddMonths(2), Amount = 88.85, PaymentType = PaymentTypes.Regular });
            string token = Login("robot", "gears");

            Assert.True(JObject.Parse(Call("/calculate?token=" + token + "&id=" + quoted.LoanID)).Value<bool>("success"));
            // 1000 at 12% after two payments of 88.85 owes 841.51; 15 days of interest on it are 4.14.
            var quote = JObject.Parse(Call("/payoff?token=" + token + "&loan=" + quoted.LoanID + "&date=2024-03-16&payofffee=500"));
            Assert.Equal(841.51, quote.Value<double>("Principal"), 2);
            Assert.Equal(4.14, quote.Value<double>("DailyInterest"), 2);
            Assert.Equal(1345.65, quote.Value<double>("TotalPayoff"), 2);

            // 45000 at 9.56% over 60 months: 45000 x 0.0956 / 12 = 358.50 of interest a month, and
            // the level payment P r / (1 - (1 + r)^-60) = 946.40.
            var payment = JObject.Parse(Call("/paymentCalculator?token=" + token, "{ \"Principal\": 45000, \"Rate\": 9.56, \"Payments\": 60, \"Schedule\": \"Monthly\" }"));
            Assert.Equal(946.40, payment.Value<double>("AmortizedPayment"), 2);
            Assert.Equal(358.50, payment.Value<double>("InterestOnlyPayment"), 2);
        }

        [Fact]
        public void AFailedLoginDoesNotBlockTheNextOne()
        {
            Assert.StartsWith("There was an error", Call("/login?user=robot"));
            Assert.False(string.IsNullOrEmpty(Login("robot", "gears")));
        }

        [Fact]
        public void AnAttachmentIsUploadedAndDownloaded()
        {
            var attachment = new Attachment { AttachmentID = Guid.NewGuid(), LoanID = loan.LoanID, FileName = "contract.pdf" };
            portfolio.Write(attachment);
            string token = Login("robot", "gears");
            string data = Convert.ToBase64String(Encoding.ASCII.GetBytes("%PDF-1.4 signed"));

            var saved = JObject.Parse(Call("/attachment/upload?token=" + token + "&id=" + attachment.AttachmentID, data));
            Assert.True(saved.Value<bool>("success"));
            Assert.Equal(data, Call("/attachment/download?token=" + token + "&id=" + attachment.AttachmentID));
            Assert.StartsWith("<html>", Call("/attachment/download?id=" + attachment.AttachmentID));

            var deleted = JObject.Parse(Call("/records/attachment/delete?token=" + token + "&id=" + attachment.AttachmentID));
            Assert.True(deleted.Value<bool>("success"));
            Assert.Null(portfolio.Read<Attachment>(attachment.AttachmentID));
        }
    }
}
