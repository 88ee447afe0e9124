/*
 * AutoPayClient keeps one lazily built connection to the auto-pay endpoint, with a producer
 * multitask channel and an AutoPayService registered on it, and identifies itself with a portfolio
 * id and key. Each public operation first calls EnsureConnected. EnsureConnected reuses a live
 * connection, or else closes it and rebuilds and re-identifies it. When that fails, operations
 * return an empty list, false, Failure or null instead of throwing. AutoPayBankAccount is a plain
 * holder of bank account details with no logic of its own.
 */
using System;
using System.Collections.Generic;
using Nyx.Network;
using MineDex;
namespace Nyx.Network;

public class AutoPayBankAccount
{
    private Guid   ownerId;
    private bool   isBorrower;
    private string accountNumber;
    private string routingNumber;
    private string accountHolderName;
    private bool   bankIsChecking;
    private bool   bankIsBusiness;
    public Guid OwnerID { get => ownerId; set => ownerId = value; }
    public bool IsBorrower { get => isBorrower; set => isBorrower = value; }
    public string AccountNumber { get => accountNumber; set => accountNumber = value; }
    public string RoutingNumber { get => routingNumber; set => routingNumber = value; }
    public string AccountHolderName { get => accountHolderName; set => accountHolderName = value; }
    public bool BankIsChecking { get => bankIsChecking; set => bankIsChecking = value; }
    public bool BankIsBusiness { get => bankIsBusiness; set => bankIsBusiness = value; }
}

public class AutoPayClient : IDisposable
{
    private NyxConnection              connection;
    private AutoPayService             autoPayService;
    private MultitaskChannel           multitaskChannel;
    private Guid                       portfolioId;
    private byte[]                     portfolioKey;
    private DateTime                   lastCheck = DateTime.MinValue;
    /// <summary>
    /// Written by EnsureConnected only when identification answers AutoPayDisabled; other outcomes,
    /// including Identified, leave the earlier value in place.
    /// </summary>
    private AutoPayIntercom.IdentifyPortfolioResponses identifyPortfolioResponse;
    public AutoPayIntercom.IdentifyPortfolioResponses IdentifyPortfolioResponse { get => identifyPortfolioResponse; set => identifyPortfolioResponse = value; }

    /// <summary>
    /// Only stores the credentials; nothing connects until the first operation calls
    /// EnsureConnected.
    /// </summary>
    public AutoPayClient(Guid portfolioId, byte[] portfolioKey)
    {
        this.portfolioId = portfolioId;
        this.portfolioKey = portfolioKey;
    }
   
    public bool EnsureConnected()
    {
        // Fast path: reuse when everything exists, the state is Open and there was activity in the
        // last five minutes. Example: last activity 10:00, now 10:04, cutoff 09:59, so it is
        // reused.
        if(connection != null && multitaskChannel != null && autoPayService != null && connection.GetState() == System.Data.ConnectionState.Open )
        {
            var lastActivity = connection.GetLastActivity();
            var now = DateTime.Now;

            if(lastActivity > now.AddMinutes(-5))
                return true;
        }

        // An open connection idle for more than five minutes is still reused if the channel holds
        // a session id.
        if(connection != null && multitaskChannel != null && autoPayService != null && connection.GetState() == System.Data.ConnectionState.Open  && !string.IsNullOrEmpty(multitaskChannel.GetSessionId()))
            return true;

        if(connection != null)
        {
            // Close errors are swallowed so a broken connection never blocks the rebuild.
            try { connection.Close(); } catch {}
        }

        // Cleared first so a failure later in the rebuild leaves no stale channel or service
        // behind.
        autoPayService = null;
        multitaskChannel = null;

        connection = new NyxConnection();

        try 
        { 
            connection.Connect(AutoPayService.AutoPayEndpoint);
        }
        catch
        {
            // The field is nulled so the next call starts from a fresh connection.
            connection?.Close();
            connection = null; 
            return false; 
        }

        multitaskChannel = new MultitaskChannel(MultitaskRoles.Producer);
        connection.RegisterService(multitaskChannel);

        // Returns with the connection open but no service; the next call fails the reuse checks
        // because the service is null, and closes it.
        if(string.IsNullOrEmpty(multitaskChannel.GetSessionId()))
            return false;

        autoPayService = new AutoPayService();
        connection.RegisterService(autoPayService);

        // Only Identified yields true; any other answer falls through to the teardown below.
        switch(autoPayService.IdentifyPortfolio(portfolioId, portfolioKey))
        {
            case AutoPayIntercom.IdentifyPortfolioResponses.Identified: return true;
            case AutoPayIntercom.IdentifyPortfolioResponses.AutoPayDisabled: IdentifyPortfolioResponse = AutoPayIntercom.IdentifyPortfolioResponses.AutoPayDisabled; break;
        }

        connection.Close();
        multitaskChannel = null;
        autoPayService = null;
        return false;
    }

    public List<AutoPayIntercom.PaymentStatusUpdate> GetPaymentStatusUpdates(DateTime since, out byte[] syncToken)
    {
        // The token stays null whenever the connection could not be made.
        syncToken = null;

        if(!EnsureConnected())
            return new List<AutoPayIntercom.PaymentStatusUpdate>();

        // The keepalive runs before the status query and supplies the sync token returned to the
        // caller.
        autoPayService.Keepalive(out syncToken);

        return autoPayService.GetStatusUpdates(since);
    }

    public bool RemoveLoan(Guid loanId)
    {
        // False here cannot be told apart from the service refusing the removal.
        if(!EnsureConnected())
            return false;

        return autoPayService.RemoveLoan(loanId);
    }

    public bool RemovePaymentMethod(Guid paymentMethodId)
    {
        if(!EnsureConnected())
            return false;

        return autoPayService.RemovePaymentMethod(paymentMethodId);
    }

    public AutoPayIntercom.AddPaymentResponses AddLoan(AutoPayIntercom.AutoPayLoan loan)
    {
        if(!EnsureConnected())
            return AutoPayIntercom.AddPaymentResponses.Failure;

        return autoPayService.SendLoan(loan);
    }

    public AutoPayIntercom.AddPaymentResponses AddBorrower(AutoPayIntercom.AutoPayBorrower borrower)
    {
        if(!EnsureConnected())
            return AutoPayIntercom.AddPaymentResponses.Failure;

        return autoPayService.SendBorrower(borrower);
    }
    public AutoPayIntercom.AddPaymentResponses AddLender(AutoPayIntercom.AutoPayLender lender)
    {
        if(!EnsureConnected())
            return AutoPayIntercom.AddPaymentResponses.Failure;

        return autoPayService.SendLender(lender);
    }

    public List<AutoPayIntercom.AutoPayPaymentMethod> GetPaymentMethods(Guid ownerId)
    {
        // Returns null rather than an empty list, unlike GetPaymentStatusUpdates.
        if(!EnsureConnected())
            return null;

        return autoPayService.GetPaymentMethods(ownerId);
    }

    /// <summary>
    /// Disconnects the channel, then the service, then closes the connection. Each field is nulled,
    /// so a second call does nothing.
    /// </summary>
    public void Dispose()
    {
        if(multitaskChannel != null)
            ((NyxService)multitaskChannel).Disconnect("closing connection");
        
        multitaskChannel = null;

        if(autoPayService != null)
            autoPayService.Disconnect("closing connection");

        autoPayService = null;

        if(connection!=null) 
            connection.Close();

        connection = null;
    }
}
