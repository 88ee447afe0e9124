using System;
using FendaFen.AuthorizeNet;
using Xunit;

namespace Moneylender.Tests.FendaFen
{
    public class AuthorizeNetGatewayTests : IDisposable
    {
        class Merchant : IMerchant
        {
            public string MerchantLogin { get; set; } = "login";
            public string TransactionKey { get; set; } = "key";
            public bool TestMode { get; set; }
            public bool EmailCustomer { get; set; }
        }

        class Customer : ICustomer
        {
            public string FirstName { get; set; } = "Ann";
            public string LastName { get; set; } = "Borrower";
            public string Company { get; set; }
            public string Address { get; set; } = "1 Main St";
            public string City { get; set; } = "Springfield";
            public string State { get; set; } = "IL";
            public string Zip { get; set; } = "62701";
            public string Country { get; set; } = "US";
            public string Phone { get; set; }
            public string CustomerId { get; set; } = "B1";
        }

        class Transaction : ITransaction
        {
            public TransactionType TransactionType { get; set; }
            public double Amount { get; set; }
            public string CardNumber { get; set; } = "4111-1111-1111-1111";
            public string Expiration { get; set; } = "12/" + (DateTime.Today.Year + 2);
            public string CvvCode { get; set; } = "123";
            public string ReferenceTransactionID { get; set; }
            public string AuthCode { get; set; }
            public bool Success { get; set; }
            public string MerchantTransactionID { get; set; }
            public string IPAddress { get; set; }
        }

        readonly AuthorizeNetGateway.AuthorizeNetServer server = new AuthorizeNetGateway.AuthorizeNetServer(ActumGatewayTests.FreePort());

        public AuthorizeNetGatewayTests()
        {
            Environment.SetEnvironmentVariable("AUTHORIZENET_URL", server.Url);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("AUTHORIZENET_URL", null);
            server.Dispose();
        }

        [Fact]
        public void ChargeIsApprovedAndCreditedBack()
        {
            var charge = new Transaction { TransactionType = TransactionType.AUTH_CAPTURE, Amount = 80.25 };
            Response approved = Gateway.Send(new Merchant(), new Customer(), charge);

            Assert.True(approved.Success && charge.Success);
            Assert.Equal(ResponseCode.Approved, approved.ResponseCode);
            Assert.Equal("Y", approved.AvsResponse);
            Assert.Equal("M", approved.CardCodeResponse);
            Assert.Null(approved.BalanceOnCard);
            Assert.False(string.IsNullOrEmpty(charge.AuthCode) || string.IsNullOrEmpty(charge.MerchantTransactionID));

            var credit = new Transaction { TransactionType = TransactionType.CREDIT, Amount = 80.25, ReferenceTransactionID = charge.MerchantTransactionID };
            Assert.Equal(ResponseCode.Approved, Gateway.Send(new Merchant(), new Customer(), credit).ResponseCode);
        }

        [Fact]
        public void CaptureOnlySendsItsAuthCode()
        {
            var capture = new Transaction { TransactionType = TransactionType.CAPTURE_ONLY, Amount = 10, AuthCode = "PHONE1" };

            Assert.True(Gateway.Send(new Merchant(), new Customer(), capture).Success);
            Assert.Equal("PHONE1", capture.AuthCode);
        }

        [Fact]
        public void InvalidCardIsRefused()
        {
            var badNumber = new Transaction { TransactionType = TransactionType.AUTH_ONLY, Amount = 5, CardNumber = "4111 1111 1111 1112" };
            Response error = Gateway.Send(new Merchant(), new Customer(), badNumber);
            Assert.False(error.Success || badNumber.Success);
            Assert.Equal(ResponseCode.Error, error.ResponseCode);
            Assert.Equal("6", error.ResponseReasonCode);

            var badCode = new Transaction { TransactionType = TransactionType.AUTH_ONLY, Amount = 5, CvvCode = "12" };
            Response declined = Gateway.Send(new Merchant(), new Customer(), badCode);
            Assert.Equal(ResponseCode.Declined, declined.ResponseCode);
            Assert.False(declined.HighRiskResponse);
        }
    }
}
