using System;
using System.Collections.Generic;
using System.Text;
using Evlatia.Cloud.Transfers;
using IRS_FIRE;
using Xunit;

namespace Moneylender.Tests.IRSFIRE
{
    public class PayAndFileTests : IDisposable
    {
        readonly IrsCloudPeer.IrsCloudPeer peer = new IrsCloudPeer.IrsCloudPeer(0);

        public PayAndFileTests()
        {
            Environment.SetEnvironmentVariable("EVLATIA_CLOUD", peer.Address);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("EVLATIA_CLOUD", null);
            peer.Dispose();
        }

        static string FireFile()
        {
            var payer = new A_Payer { TIN = "987654321", ReturnType = ReturnTypes.Form_1098_E, AmountInfo = new Form1098E(), FirstPayerName = "Lender LLC" };
            payer.Payees.Add(new B_1099B { TaxpayerID = "121212121", Amounts = new Form1098E { Interest = 612.34 }, FirstPayeeName = "Young Amy" });
            return FixedLengthCommon.FIRE(new T_TransmitterControl { PaymentYear = 2023, TransmittersTIN = "987654321" }, new List<A_Payer> { payer });
        }

        bool Send(MyIRSAuthorizeTaxes irs, string fire, out string message) =>
            irs.RequestAuthAndPayment("987654321", "Lender LLC", "1 Bank St", "Albany NY 12207", "5185550100", "Ann Clerk", "5185550101", "ann@lender.test", Encoding.ASCII.GetBytes(fire), out message);

        [Fact]
        public void FileIsPaidAndFiledAfterTheCloudProvesItself()
        {
            var irs = new MyIRSAuthorizeTaxes();
            string fire = FireFile();

            Assert.True(irs.VerifyClientCertificate());
            Assert.False(Send(irs, fire, out string message));
            Assert.Equal("The payment was not authorized.", message);

            peer.PaymentAccepted = true;
            Assert.True(Send(irs, fire, out message));
            Assert.Equal("Payment successful.  Tax information uploaded successfully.", message);
            Assert.Equal(fire, peer.Filings[1].Fire);
            Assert.Equal(new[] { "987654321", "Lender LLC", "1 Bank St", "Albany NY 12207", "5185550100", "Ann Clerk", "5185550101", "ann@lender.test" }, peer.Filings[1].Filer);
        }

        [Fact]
        public void UnreachableCloudIsReportedAsTimeout()
        {
            peer.Dispose();

            Assert.False(Send(new MyIRSAuthorizeTaxes(), FireFile(), out string message));
            Assert.Equal("Request timeout while waiting for server.", message);
        }
    }
}
