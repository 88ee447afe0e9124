/// <summary>
/// Sends AutoPay commands from the client side and turns the service's replies into enum results,
/// flags, lists or a status object. Each request method passes a command byte first to a fresh
/// TKSBMVBBWQGHLLZBKMCH, then its fields. It sends the result of HHRKFZFMCQXJDVZLZMTC through
/// SendAndWait and decodes the reply bytes. Most replies are a single status byte. Status and
/// portfolio queries return length-prefixed records that the shared AutoPaySerializer decodes. The
/// service endpoint is static, so every instance shares it, and it is resolved only once, on first
/// read.
/// </summary>
public class AutoPayTask : MultitaskHandlerBase
{
    /// <summary>
    /// Sent in the Identify request, between the portfolio id and the identity bytes.
    /// </summary>
    public const int ProtocolVersion = 2; // Version
    /// <summary>
    /// Port used when AUTOPAY_SERVER is unset or gives only a host.
    /// </summary>
    public const int AutoPayPort = 18049; // Port
    /// <summary>
    /// Returned by TaskType.
    /// </summary>
    public const short AutoPayTaskId = 555; // Id

    /// <summary>
    /// Cached endpoint, shared by all instances; it stays null until AutoPayEndpoint is first read.
    /// </summary>
    private static System.Net.IPEndPoint _autoPayEndpoint = null;

    /// <summary>
    /// Resolved through DNS only when AUTOPAY_SERVER is unset or empty.
    /// </summary>
    private static string _autoPayHost = "autopay.example";

    public static System.Net.IPEndPoint AutoPayEndpoint
    {
        get
        {
            // After the first read, the cached value is returned even if the environment setting
            // or DNS changes later.
            if (_autoPayEndpoint == null)
            {
                // The environment setting wins; otherwise the first address DNS returns for the
                // host is paired with port 18049.
                _autoPayEndpoint = AutoPayServerSetting() ?? new System.Net.IPEndPoint(System.Net.Dns.GetHostEntry(_autoPayHost).AddressList[0], AutoPayPort);
            }
            return _autoPayEndpoint;
        }
    }

    /// <summary>
    /// The AUTOPAY_SERVER setting ("host" or "host:port", e.g. 127.0.0.1:18049 for the stand-in)
    /// points the client at another AutoPay service; unset, the service's own address is used.
    /// </summary>
    private static System.Net.IPEndPoint AutoPayServerSetting()
    {
        string setting = System.Environment.GetEnvironmentVariable("AUTOPAY_SERVER");
        // An empty value counts as unset, so the caller falls back to the built-in host.
        if (string.IsNullOrEmpty(setting))
        {
            return null;
        }
        string[] parts = setting.Split(':');
        return new System.Net.IPEndPoint(System.Net.Dns.GetHostAddresses(parts[0])[0], parts.Length > 1 ? int.Parse(parts[1]) : AutoPayPort);
    }

    private System.Guid _portfolioId = System.Guid.Empty;

    /// <summary>
    /// One serializer instance serves both request payloads and reply decoding.
    /// </summary>
    private AutoPaySerializer _serializer = new AutoPaySerializer();
    public AutoPayTask()
        : base(Evlatia.Network.MultitaskRoles.TransactionClient)
    {
    }

    public override short TaskType
    {
        get
        {
            return AutoPayTaskId;
        }
    }

    /// <summary>
    /// Data arriving from the server side is not handled; every call returns null.
    /// </summary>
    public override byte[] ServerHandleData(byte[] data)
    {
        // Nothing incoming from server
        return null;
    }

    /// <summary>
    /// Any reply that is not exactly one byte, including null, maps to NotFound, so a failed
    /// exchange looks the same as an unknown portfolio. A one-byte reply is cast as it is, even
    /// when the value has no enum member.
    /// </summary>
    public AutoPayIntercom.IdentifyPortfolioResponses IdentifyPortfolio(System.Guid portfolioId, byte[] identity)
    {
        // Signing
        TKSBMVBBWQGHLLZBKMCH signedData = new TKSBMVBBWQGHLLZBKMCH();
        // The signed data covers the id's 16 bytes followed by the identity, which are the same
        // two values also sent in the request below.
        signedData.MNKQJZPTNTLCSMWTMSCP(portfolioId.ToByteArray());
        signedData.MNKQJZPTNTLCSMWTMSCP(identity);

        TKSBMVBBWQGHLLZBKMCH request = new TKSBMVBBWQGHLLZBKMCH();
        request.MNKQJZPTNTLCSMWTMSCP((byte)AutoPayIntercom.AutoPayCommand.Identify);
        request.MNKQJZPTNTLCSMWTMSCP(portfolioId.ToByteArray());
        request.MNKQJZPTNTLCSMWTMSCP(ProtocolVersion);
        request.MNKQJZPTNTLCSMWTMSCP(identity);
        // The last field is computed from the signed data, so it must be built from the same id
        // and identity passed earlier in this request.
        request.MNKQJZPTNTLCSMWTMSCP(Evlatia.TextFunctions.QNRLHSSDCXVNBTKLMWCG(signedData.HHRKFZFMCQXJDVZLZMTC()));

        byte[] response = SendAndWait(request.HHRKFZFMCQXJDVZLZMTC());
        if (response == null || response.Length != 1)
        {
            return AutoPayIntercom.IdentifyPortfolioResponses.NotFound;
        }

        return (AutoPayIntercom.IdentifyPortfolioResponses)response[0];
    }

    public AutoPayIntercom.EnrollmentResponse EnrollPortfolio(System.Guid portfolioId, string userName, string password, out byte[] additionalData)
    {
        // Set first so that every return path leaves the out parameter assigned.
        additionalData = null;

        AutoPayIntercom.PortfolioEnrollRequest enrollRequest = new AutoPayIntercom.PortfolioEnrollRequest
        {
            Password = password,
            UserName = userName,
            PortfolioID = portfolioId
        };

        // SendCommandForData returns null on any exception, and the next check turns that into
        // RequestFailed.
        byte[] response = SendCommandForData(AutoPayIntercom.AutoPayCommand.EnrollPortfolio, enrollRequest);

        if (response == null || response.Length < 1)
        {
            return AutoPayIntercom.EnrollmentResponse.RequestFailed;
        }

        byte result = response[0];

        // Only SuccessNeedR2 carries extra data. For any other result, bytes after the first are
        // ignored and additionalData stays null.
        if (result == (byte)AutoPayIntercom.EnrollmentResponse.SuccessNeedR2)
        {
            // A 5-byte reply gives 4 bytes of additional data. A 1-byte SuccessNeedR2 reply gives
            // an empty array, not null.
            additionalData = new byte[response.Length - 1];
            System.Array.Copy(response, 1, additionalData, 0, additionalData.Length);
        }

        return (AutoPayIntercom.EnrollmentResponse)result;
    }

    public bool Keepalive(out byte[] keepaliveResponse)
    {
        keepaliveResponse = null;

        // The request is the command byte alone. Any non-empty reply counts as alive and is handed
        // back whole.
        byte[] response = SendAndWait(new byte[] { (byte)AutoPayIntercom.AutoPayCommand.Keepalive });

        if (response.Length != 0)
        {
            keepaliveResponse = response;
            return true;
        }

        return false;
    }

    public AutoPayIntercom.AddPaymentResponses AddPayment(AutoPayIntercom.AddPaymentRequest paymentRequest)
    {
        // SendCommand returns a byte on every path, so .Value never throws. A failed send becomes
        // the AddPaymentResponses value 0.
        return (AutoPayIntercom.AddPaymentResponses)SendCommand(AutoPayIntercom.AutoPayCommand.AddPayment, paymentRequest).Value;
    }

    public AutoPayIntercom.AutoPaymentStatus MakePayment(System.Guid paymentId)
    {
        // Failed stays the result unless the reply is exactly one byte.
        AutoPayIntercom.AutoPaymentStatus status = AutoPayIntercom.AutoPaymentStatus.Failed;

        TKSBMVBBWQGHLLZBKMCH request = new TKSBMVBBWQGHLLZBKMCH();
        request.MNKQJZPTNTLCSMWTMSCP((byte)AutoPayIntercom.AutoPayCommand.MakePayment);
        request.MNKQJZPTNTLCSMWTMSCP(paymentId.ToByteArray());

        byte[] response = SendAndWait(request.HHRKFZFMCQXJDVZLZMTC());

        if (response != null && response.Length == 1)
        {
            status = (AutoPayIntercom.AutoPaymentStatus)response[0];
        }

        return status;
    }

    public bool AddRecurrence(AutoPayIntercom.AddRecurrenceRequest recurrenceRequest)
    {
        // Only a reply byte of 1 counts as success. The 0 that SendCommand returns on failure
        // gives false.
        return SendCommand(AutoPayIntercom.AutoPayCommand.AddRecurrence, recurrenceRequest) == 1;
    }

    public bool Unenroll(System.Guid portfolioId)
    {
        TKSBMVBBWQGHLLZBKMCH request = new TKSBMVBBWQGHLLZBKMCH();
        request.MNKQJZPTNTLCSMWTMSCP((byte)AutoPayIntercom.AutoPayCommand.Unenroll);
        request.MNKQJZPTNTLCSMWTMSCP(portfolioId.ToByteArray());

        byte[] response = SendAndWait(request.HHRKFZFMCQXJDVZLZMTC());
        // Success requires exactly one byte and that byte equal to 1, the same rule SendId
        // applies.
        return response.Length == 1 && response[0] == 1;
    }

    public AutoPayIntercom.AddPaymentResponses SendBorrower(AutoPayIntercom.AutoPayBorrower borrower)
    {
        // Reuses the AddPaymentResponses codes. Value 0 also stands for a failed send.
        return (AutoPayIntercom.AddPaymentResponses)SendCommand(AutoPayIntercom.AutoPayCommand.Borrower, borrower).Value;
    }

    public AutoPayIntercom.AddPaymentResponses SendLender(AutoPayIntercom.AutoPayLender lender)
    {
        // Same pattern as SendBorrower, with the Lender command.
        return (AutoPayIntercom.AddPaymentResponses)SendCommand(AutoPayIntercom.AutoPayCommand.Lender, lender).Value;
    }

    public AutoPayIntercom.AddPaymentResponses SendLoan(AutoPayIntercom.AutoPayLoan loan)
    {
        // Same pattern as SendBorrower, with the Loan command.
        return (AutoPayIntercom.AddPaymentResponses)SendCommand(AutoPayIntercom.AutoPayCommand.Loan, loan).Value;
    }

    public bool CancelRecurrence(System.Guid recurrenceId)
    {
        TKSBMVBBWQGHLLZBKMCH request = new TKSBMVBBWQGHLLZBKMCH();
        request.MNKQJZPTNTLCSMWTMSCP((byte)AutoPayIntercom.AutoPayCommand.CancelRecurrence);
        request.MNKQJZPTNTLCSMWTMSCP(recurrenceId.ToByteArray());

        byte[] response = SendAndWait(request.HHRKFZFMCQXJDVZLZMTC());

        // Same one-byte rule as SendId, written inline for this command.
        if (response.Length == 1 && response[0] == 1)
        {
            return true;
        }

        return false;
    }

    public bool CancelPrecalculatedRecurrence(System.Guid recurrenceId)
    {
        TKSBMVBBWQGHLLZBKMCH request = new TKSBMVBBWQGHLLZBKMCH();
        request.MNKQJZPTNTLCSMWTMSCP((byte)AutoPayIntercom.AutoPayCommand.CancelPrecalculatedRecurrence);
        request.MNKQJZPTNTLCSMWTMSCP(recurrenceId.ToByteArray());

        byte[] response = SendAndWait(request.HHRKFZFMCQXJDVZLZMTC());

        // Same one-byte rule as CancelRecurrence, with a separate command byte.
        if (response.Length == 1 && response[0] == 1)
        {
            return true;
        }

        return false;
    }

    public System.Collections.Generic.List<AutoPayIntercom.PaymentStatusUpdate> GetStatusUpdates(System.DateTime since)
    {
        try
        {
            TKSBMVBBWQGHLLZBKMCH request = new TKSBMVBBWQGHLLZBKMCH();
            request.MNKQJZPTNTLCSMWTMSCP((byte)AutoPayIntercom.AutoPayCommand.Status);
            // Only the 8 tick bytes are sent, in the platform's byte order from BitConverter. The
            // DateTime's Kind is not included.
            request.MNKQJZPTNTLCSMWTMSCP(System.BitConverter.GetBytes(since.Ticks));

            byte[] response = SendAndWait(request.HHRKFZFMCQXJDVZLZMTC());

            // Nulling the reply makes ToInt32 below throw, and the catch turns that into an empty
            // list.
            if (System.Linq.Enumerable.SequenceEqual(Evlatia.Network.TaskSignals.ErrorSignal, response))
            {
                response = null;
            }

            int offset = 0;

            // Reply layout is a 4-byte count, then that many records, each a 4-byte length and its
            // payload. With a count of 2 and lengths 10 and 6, the reply is 4+4+10+4+6 = 28 bytes.
            // A negative count runs no iterations.
            int count = System.BitConverter.ToInt32(response, offset);
            offset += 4;

            System.Collections.Generic.List<AutoPayIntercom.PaymentStatusUpdate> updates = new System.Collections.Generic.List<AutoPayIntercom.PaymentStatusUpdate>();

            for (int i = 0; i < count; i++)
            {
                int payloadLength = System.BitConverter.ToInt32(response, offset);
                offset += 4;
                // Comparing against Length - offset keeps offset + length from overflowing. If
                // fewer than 4 bytes remain for a length, ToInt32 throws before this check.
                if (payloadLength < 0 || payloadLength > response.Length - offset)
                {
                    throw new System.IO.InvalidDataException("Invalid length in response.");
                }
                byte[] payload = new byte[payloadLength];
                System.Array.Copy(response, offset, payload, 0, payloadLength);

                offset += payloadLength;

                updates.Add(_serializer.DeserializeItem<AutoPayIntercom.PaymentStatusUpdate>(payload));
            }

            return updates;
        }
        catch (System.Exception)
        {
            // Any exception, including a bad length found partway through, discards the updates
            // already decoded and returns an empty list.
            return new System.Collections.Generic.List<AutoPayIntercom.PaymentStatusUpdate>();
        }
    }

    public PortfolioStatus GetPortfolioStatus(System.Guid portfolioId)
    {
        TKSBMVBBWQGHLLZBKMCH request = new TKSBMVBBWQGHLLZBKMCH();
        request.MNKQJZPTNTLCSMWTMSCP((byte)AutoPayIntercom.AutoPayCommand.GetPortfolioStatus);
        request.MNKQJZPTNTLCSMWTMSCP(portfolioId.ToByteArray());
        byte[] response = SendAndWait(request.HHRKFZFMCQXJDVZLZMTC());

        // An empty reply or a single zero byte means there is no status for the portfolio.
        if (response == null || response.Length == 0 || (response.Length == 1 && response[0] == 0))
        {
            return null;
        }

        // Nothing below is caught, so bad lengths and short replies throw to the caller instead of
        // giving null.
        PortfolioStatus status = new PortfolioStatus();

        int offset = 0;

        // Layout: a length and the borrower status, a length and the recurrence, a payment count,
        // then each payment as a length and its bytes.
        int length = System.BitConverter.ToInt32(response, offset);
        offset += 4;
        if (length < 0 || length > response.Length - offset)
        {
            throw new System.IO.InvalidDataException("Invalid length in response.");
        }
        byte[] buffer = new byte[length];
        System.Array.Copy(response, offset, buffer, 0, buffer.Length);
        offset += buffer.Length;

        status.BorrowerStatus = _serializer.DeserializeItem<AutoPayIntegrationStatus>(buffer);
        // ToLocalTime treats a DateTime whose Kind is Unspecified as UTC before converting it.
        status.BorrowerStatus.LastInvite = status.BorrowerStatus.LastInvite.ToLocalTime();

        length = System.BitConverter.ToInt32(response, offset);
        offset += 4;
        if (length < 0 || length > response.Length - offset)
        {
            throw new System.IO.InvalidDataException("Invalid length in response.");
        }
        // A zero length means no recurrence. The offset does not move because there are no bytes
        // to skip.
        if (length == 0)
        {
            status.Recurrence = null;
        }
        else
        {
            buffer = new byte[length];
            System.Array.Copy(response, offset, buffer, 0, length);
            offset += length;
            status.Recurrence = _serializer.DeserializeItem<PaymentRecurrenceSettings>(buffer);
        }

        // With borrower length 20 and no recurrence, the count is read at offset 4+20+4 = 28.
        int paymentCount = System.BitConverter.ToInt32(response, offset);
        offset += 4;

        status.Payments = new System.Collections.Generic.List<AutoPayIntercom.AutoPayPayment>();
        // A negative count runs no iterations and leaves Payments empty but not null.
        for (long i = 0; i < paymentCount; i++)
        {
            length = System.BitConverter.ToInt32(response, offset);
            offset += 4;
            if (length < 0 || length > response.Length - offset)
            {
                throw new System.IO.InvalidDataException("Invalid length in response.");
            }

            buffer = new byte[length];
            System.Array.Copy(response, offset, buffer, 0, length);
            offset += length;

            status.Payments.Add(_serializer.DeserializeItem<AutoPayIntercom.AutoPayPayment>(buffer));
        }

        return status;
    }

    public System.Collections.Generic.List<AutoPayIntercom.AutoPayPaymentMethod> GetPaymentMethods(System.Guid portfolioId)
    {
        TKSBMVBBWQGHLLZBKMCH request = new TKSBMVBBWQGHLLZBKMCH();
        request.MNKQJZPTNTLCSMWTMSCP((byte)AutoPayIntercom.AutoPayCommand.GetPaymentMethods);
        request.MNKQJZPTNTLCSMWTMSCP(portfolioId.ToByteArray());
        byte[] response = SendAndWait(request.HHRKFZFMCQXJDVZLZMTC());

        // A null or empty reply gives an empty list. Any other reply is handed whole to
        // DeserializeItems, which parses the full payload, not a count-prefixed layout.
        if (response == null || response.Length < 1)
        {
            return new System.Collections.Generic.List<AutoPayIntercom.AutoPayPaymentMethod>();
        }

        return _serializer.DeserializeItems<AutoPayIntercom.AutoPayPaymentMethod>(response);
    }

    public bool SendBankAccount(BankAccountDetails bankAccount)
    {
        // Only SuccessNow returns true. Any other reply byte, including the 0 from a failed send,
        // gives false.
        return SendCommand(AutoPayIntercom.AutoPayCommand.SendBankAccount, bankAccount) == (byte)AutoPayIntercom.EnrollBankAccountResponses.SuccessNow;
    }

    /// <summary>
    /// Cancels a payment not yet made; true when the service cancelled it.
    /// </summary>
    public bool DeletePayment(System.Guid paymentId)
    {
        return SendId(AutoPayIntercom.AutoPayCommand.DeletePayment, paymentId);
    }

    /// <summary>
    /// Tells the service that the payment's status changes have been taken in, so they are not
    /// listed again.
    /// </summary>
    public bool AcknowledgePayment(System.Guid paymentId)
    {
        return SendId(AutoPayIntercom.AutoPayCommand.AcknowledgePayment, paymentId);
    }

    /// <summary>
    /// True only when the service replies with the single byte 1, per SendId.
    /// </summary>
    public bool RemoveLoan(System.Guid loanId)
    {
        return SendId(AutoPayIntercom.AutoPayCommand.RemoveLoan, loanId);
    }

    /// <summary>
    /// Same rule as RemoveLoan, with the RemovePaymentMethod command.
    /// </summary>
    public bool RemovePaymentMethod(System.Guid paymentMethodId)
    {
        return SendId(AutoPayIntercom.AutoPayCommand.RemovePaymentMethod, paymentMethodId);
    }

    /// <summary>
    /// Sends the command with one id; true when the reply is the single byte 1.
    /// </summary>
    private bool SendId(AutoPayIntercom.AutoPayCommand command, System.Guid id)
    {
        TKSBMVBBWQGHLLZBKMCH request = new TKSBMVBBWQGHLLZBKMCH();
        // The request is the command byte followed by the id's 16 bytes.
        request.MNKQJZPTNTLCSMWTMSCP((byte)command);
        request.MNKQJZPTNTLCSMWTMSCP(id.ToByteArray());

        byte[] response = SendAndWait(request.HHRKFZFMCQXJDVZLZMTC());
        return response.Length == 1 && response[0] == 1;
    }

    /// <summary>
    /// Filled only by GetPortfolioStatus. Recurrence is null when the service sent a zero length,
    /// and Payments is never null once returned.
    /// </summary>
    public class PortfolioStatus
    {
        private AutoPayIntegrationStatus _borrowerStatus;

        public AutoPayIntegrationStatus BorrowerStatus
        {
            get
            {
                return _borrowerStatus;
            }
            set
            {
                _borrowerStatus = value;
            }
        }

        private PaymentRecurrenceSettings _recurrence;

        public PaymentRecurrenceSettings Recurrence
        {
            get
            {
                return _recurrence;
            }
            set
            {
                _recurrence = value;
            }
        }

        private System.Collections.Generic.List<AutoPayIntercom.AutoPayPayment> _payments;

        public System.Collections.Generic.List<AutoPayIntercom.AutoPayPayment> Payments
        {
            get
            {
                return _payments;
            }
            set
            {
                _payments = value;
            }
        }
    }

    /// <summary>
    /// Every path returns a byte, never null. Serializer errors, transport errors and replies that
    /// are not exactly one byte all give 0, so callers cannot tell a failure from a real 0 code.
    /// </summary>
    private System.Nullable<byte> SendCommand<T>(AutoPayIntercom.AutoPayCommand command, T payload)
    {
        try
        {
            TKSBMVBBWQGHLLZBKMCH request = new TKSBMVBBWQGHLLZBKMCH();
            request.MNKQJZPTNTLCSMWTMSCP((byte)command);
            // The serialized payload follows the command byte, using the same serializer that
            // decodes replies.
            request.MNKQJZPTNTLCSMWTMSCP(_serializer.SerializeItem<T>(payload));

            byte[] response = SendAndWait(request.HHRKFZFMCQXJDVZLZMTC());

            if (response == null || response.Length != 1)
            {
                return (byte)0;
            }

            return response[0];
        }
        catch (System.Exception)
        {
            return (byte)0;
        }
    }

    /// <summary>
    /// Returns the raw reply without checking its length, or null if building or sending the
    /// request throws; callers check the length themselves.
    /// </summary>
    private byte[] SendCommandForData<T>(AutoPayIntercom.AutoPayCommand command, T payload)
    {
        try
        {
            TKSBMVBBWQGHLLZBKMCH request = new TKSBMVBBWQGHLLZBKMCH();
            request.MNKQJZPTNTLCSMWTMSCP((byte)command);
            request.MNKQJZPTNTLCSMWTMSCP(_serializer.SerializeItem<T>(payload));

            return SendAndWait(request.HHRKFZFMCQXJDVZLZMTC());
        }
        catch (System.Exception)
        {
            return null;
        }
    }
}
