using System;
using System.Net;
using System.Net.Sockets;
using FendaFen.Actum;
using FendaFen.Actum.ImportModels;
using Xunit;

namespace Moneylender.Tests.FendaFen
{
    using Gateway = global::FendaFen.Actum.Gateway;

    public class ActumGatewayTests : IDisposable
    {
        readonly ActumGateway.ActumServer server = new ActumGateway.ActumServer(FreePort());

        public ActumGatewayTests()
        {
            Environment.SetEnvironmentVariable("ACTUM_URL", server.Url);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("ACTUM_URL", null);
            server.Dispose();
        }

        internal static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        static NewCheckingORSavingsBillingRequest Request(string routing) => new NewCheckingORSavingsBillingRequest
        {
            ParentID = "ML100", SubID = "PAY", CustomerName = "Ann Borrower", IsChecking = true,
            AccountNumber = "1234-5678 90", RoutingNumber = routing, InitialAmount = 125.5m,
            BillingCycle = BillingCycle.One_Time_Billing, IdempotenceID = Guid.NewGuid().ToString(),
        };

        [Fact]
        public void BillingIsAcceptedAndItsStatusReadBack()
        {
            Response billed = Gateway.BillNewACH(Request("011000015"));

            Assert.True(billed.Success);
            Assert.False(billed.Duplicate);
            Assert.True(billed.OrderID > 0 && billed.HistoryID > 0);
            Assert.Equal("ML100-0110000151234567890", billed.ConsumerUnique);
            StatusResponse status = Gateway.GetStatus("user", "secret", billed.HistoryID.ToString());
            Assert.Equal(BillingStatus.Settled, status.BillingStatus);
            Assert.Equal(OriginationStatus.Originated, status.OriginationStatus);
        }

        [Fact]
        public void BadRoutingNumberIsDeclined()
        {
            Response billed = Gateway.BillNewACH(Request("011000016"));

            Assert.False(billed.Success);
            Assert.Equal("Invalid routing number", billed.Reason);
            Assert.Equal(BillingStatus.Declined, Gateway.GetStatus("user", "secret", billed.HistoryID.ToString()).BillingStatus);
        }

        [Fact]
        public void NoAnswerGivesNullBillingAndUnsetStatus()
        {
            server.Dispose();

            Assert.Null(Gateway.BillNewACH(Request("011000015")));
            StatusResponse status = Gateway.GetStatus("user", "secret", "5001");
            Assert.Equal(BillingStatus.NotSet, status.BillingStatus);
            Assert.Equal(OriginationStatus.NotSet, status.OriginationStatus);
        }
    }
}
