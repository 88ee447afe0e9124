/*
 * Wraps one portfolio's session with the AutoPay service. Each public operation first calls
 * EnsureConnected, and if that fails it returns an empty list, false, Failure, null or
 * RequestFailed without calling the service. EnsureConnected reuses an open endpoint when it can.
 * Otherwise it discards the old one, connects a new endpoint, attaches a web-server connection and
 * then an AutoPay API connection, and identifies the portfolio with the id and secret given at
 * construction. Dispose disconnects both attached connections and then closes the endpoint.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Evlatia.Network;

namespace AutoPayIntercom
{
    public class AutoPayClient : IDisposable
    {
        #region Network Connections

        /// <summary>
        /// The endpoint carries both attached connections, and EnsureConnected treats all three as
        /// a set, reusing them together or rebuilding them together.
        /// </summary>
        private EndpointConnection endpointConnection;
        private AutoPayApiConnection autoPayApi;
        private WebServerConnection webServer;

        #endregion Network Connections

        /// <summary>
        /// The portfolio identifier.
        /// </summary>
        private Guid portfolioId;

        /// <summary>
        /// The secret used when identifying the portfolio.
        /// </summary>
        private Byte[] portfolioSecret;

        /// <summary>
        /// The result of identifying the portfolio.
        /// </summary>
        private IdentifyPortfolioResponses identifyPortfolioResponse;

        /// <summary>
        /// The result of identifying the portfolio to the AutoPayApi.
        /// </summary>
        public IdentifyPortfolioResponses IdentifyPortfolioResponse { get => identifyPortfolioResponse; set => identifyPortfolioResponse = value; }

        private DateTime lastCheck = DateTime.MinValue;

        /// <summary>
        /// Only stores the id and secret; no connection is made until the first call that goes
        /// through EnsureConnected.
        /// </summary>
        public AutoPayClient(Guid portfolioId, Byte[] portfolioSecret)
        {
            this.portfolioId = portfolioId;
            this.portfolioSecret = portfolioSecret;
        }

        /// <summary>
        /// Attempts to initialize any connections.
        /// </summary>
        /// <param name="closeOnFailure">Whether or not to uninitialize the connection automatically at the end of this method. FALSE can be used to keep the connection open for the lifetime of this object.</param>
        public Boolean EnsureConnected(Boolean closeOnFailure = true)
        {
            // Fast path with no call to the web server: an open endpoint active within the last
            // five minutes is reused, so activity at 10:02 passes a check at 10:06 but not one at
            // 10:08.
            if (endpointConnection != null && webServer != null
                && autoPayApi != null
                && endpointConnection.GetState() == ConnectionState.Open
                && endpointConnection.GetLastActivity() > DateTime.Now.AddMinutes(-5))
            {
                return true;
            }

            // An open endpoint that has been idle longer is still reused if the web server reports
            // a non-empty instance id, which acts as a live check.
            if (endpointConnection != null && webServer != null
                && autoPayApi != null
                && endpointConnection.GetState() == ConnectionState.Open
                && !String.IsNullOrEmpty(webServer.GetInstanceId()))
            {
                return true;
            }

            // Any error while closing the stale endpoint is swallowed, so a fresh connection can
            // still be attempted.
            if (endpointConnection != null)
            {
                try
                {
                    endpointConnection.Close();
                }
                catch { }
            }
            autoPayApi = null;
            webServer = null;

            //Create endpoint connection
            endpointConnection = new EndpointConnection();
            try
            {
                endpointConnection.Connect(AutoPayApiConnection.AutoPayEndpoint);
            }
            catch
            {
                // Nulling the endpoint makes the next call start from scratch instead of reusing a
                // connection that failed to connect.
                endpointConnection?.Close();
                endpointConnection = null;

                return false;
            }

            //Get the first instance of the webserver
            webServer = new WebServerConnection(MultitaskRoles.DoesNotMatter);
            endpointConnection.Attach(webServer);

            // Without a web-server instance id, the API connection is never created and the
            // portfolio is not identified.
            if (String.IsNullOrEmpty(webServer.GetInstanceId()))
            {
                return false;
            }

            //Create AutoPayApi connection and attempt to identify portfolio
            autoPayApi = new AutoPayApiConnection();
            endpointConnection.Attach(autoPayApi);

            // Identified returns true at once. AutoPayDisabled is recorded in
            // IdentifyPortfolioResponse, which no other result changes. Every result other than
            // Identified falls through to the closeOnFailure handling.
            switch (autoPayApi.IdentifyPortfolio(portfolioId, portfolioSecret))
            {
                case IdentifyPortfolioResponses.Identified:
                    return true;

                case IdentifyPortfolioResponses.AutoPayDisabled:
                    IdentifyPortfolioResponse = IdentifyPortfolioResponses.AutoPayDisabled;
                    break;
            }

            // With closeOnFailure false, an unidentified portfolio still yields true and the
            // connections stay open; Enroll passes false so it can proceed for a portfolio the
            // service did not identify.
            if (closeOnFailure)
            {
                endpointConnection.Close();
                webServer = null;
                autoPayApi = null;
                return false;
            }
            else
            {
                return true;
            }
        }
       
        /// <summary>
        /// Downloads any payment updates from the AutoPayApi.
        /// </summary>
        /// <param name="since">Only items after this date.</param>
        /// <param name="cacheUuid">Stream for a cacheUUID, used in a subsequent query</param>
        public List<PaymentStatusUpdate> GetPaymentUpdates(DateTime since, out Byte[] cacheUuid)
        {
            // cacheUuid stays null when the connection fails; otherwise Keepalive sets it before
            // the status updates are fetched.
            cacheUuid = null;
            if (!EnsureConnected())
            {
                return new List<PaymentStatusUpdate>();
            }

            autoPayApi.Keepalive(out cacheUuid);

            return autoPayApi.GetStatusUpdates(since);
        }

        public Boolean DeletePayment(Guid paymentId)
        {
            if (!EnsureConnected())
            {
                return false;
            }
            return autoPayApi.DeletePayment(paymentId);
        }

        public Boolean AcknowledgePayment(Guid paymentId)
        {
            if (!EnsureConnected())
            {
                return false;
            }
            return autoPayApi.AcknowledgePayment(paymentId);
        }

        /// <summary>
        /// A connection failure is reported as AddPaymentResponses.Failure without contacting the
        /// service; AddBorrower and AddLender do the same.
        /// </summary>
        public AddPaymentResponses AddLoan(AutoPayLoan loan)
        {
            if (!EnsureConnected())
            {
                return AddPaymentResponses.Failure;
            }

            return autoPayApi.SendLoan(loan);
        }

        public AddPaymentResponses AddBorrower(AutoPayBorrower borrower)
        {
            if (!EnsureConnected())
            {
                return AddPaymentResponses.Failure;
            }

            return autoPayApi.SendBorrower(borrower);
        }

        public AddPaymentResponses AddLender(AutoPayLender lender)
        {
            if (!EnsureConnected())
            {
                return AddPaymentResponses.Failure;
            }

            return autoPayApi.SendLender(lender);
        }

        public List<AutoPayPaymentMethod> GetPaymentMethods(Guid ownerId)
        {
            if (!EnsureConnected())
            {
                // Returns null rather than an empty list when not connected, unlike
                // GetPaymentUpdates, so callers must check for null.
                return null;
            }

            return autoPayApi.GetPaymentMethods(ownerId);
        }

        public EnrollmentResponse Enroll(String name, String email, out byte[] enrollmentData)
        {
            enrollmentData = null;
            if (!EnsureConnected(false))
            {
                return EnrollmentResponse.RequestFailed;
            }

            return autoPayApi.EnrollPortfolio(portfolioId, name, email, out enrollmentData);
        }

        /// <summary>
        /// The attached connections are disconnected before the endpoint is closed. Every field
        /// ends up null, so a later call through EnsureConnected would build a new set of
        /// connections.
        /// </summary>
        public void Dispose()
        {
            if (webServer != null)
            {
                webServer.Disconnect("closing connection");
            }
            webServer = null;

            if (autoPayApi != null)
            {
                autoPayApi.Disconnect("closing connection");
            }
            autoPayApi = null;

            if (endpointConnection != null)
            {
                endpointConnection.Close();
            }
            endpointConnection = null;
        }
    }
}
