/*
 * Sends one credit-card transaction to the Authorize.Net gateway and reads back its reply. Send
 * builds form fields from the merchant, customer and transaction, then posts them over TLS 1.2 to
 * GatewayUrl. It splits the delimited reply, fills a GatewayResponse from fixed positions, and
 * writes the auth code, gateway transaction ID and success flag back onto the passed transaction.
 * Send takes its credentials from the IMerchant argument, not from the instance's MerchantLogin
 * and MerchantTransactionKey properties.
 */
using System;
using System.Collections.Specialized;
using System.Globalization;
using System.Net;
using System.Text;

using Evlatia;
using FendaFen.AuthorizeNet;

public class Gateway {

    private const string gatewayUrl = "https://secure2.authorize.net/gateway/transact.dll";

    /// <summary>
    /// The same character is sent as x_delim_char and used to split the reply, so changing it here
    /// changes both.
    /// </summary>
    private const char delimiter = '|';

    /// <summary>
    /// The gateway's address: the AUTHORIZENET_URL environment setting when set (e.g. a stand-in on
    /// this machine), otherwise the constant above.
    /// </summary>
    public static string GatewayUrl => Environment.GetEnvironmentVariable("AUTHORIZENET_URL") ?? gatewayUrl;

    string merchantLogin;
    string merchantTransactionKey;

    public static GatewayResponse Send(IMerchant merchant, ICustomer customer, ITransaction transaction) {
        NameValueCollection values;
        
        values = BuildPostData(merchant, customer, transaction);

        // Sets the protocol on the application-wide ServicePointManager, so it also applies to
        // other connections made in the same process.
        System.Net.ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
        WebClient client = new WebClient();
        // Posts the fields as a form; a network or HTTP failure surfaces as a WebException from
        // this call.
        byte[] responseBytes = client.UploadValues(GatewayUrl, values);
        // Indexes below are zero-based, so responseData[54] is the 55th field; a reply with fewer
        // fields throws IndexOutOfRangeException.
        string[] responseData = System.Text.Encoding.UTF8.GetString(responseBytes).Split(delimiter);

        GatewayResponse response = new GatewayResponse();

        response.Success = responseData[0] == "1";
        response.AvsResponse = responseData[5];
        response.BalanceOnCard = Nulls.ToNullableDecimal(responseData[54]);
        response.CardCodeResponse = responseData[38];
        response.CardholderAuthenticationVerificationResponse = responseData[39];
        // A first field that is not a number that fits in a byte makes byte.Parse throw.
        response.ResponseCode = (ResponseCode)byte.Parse(responseData[0]);
        response.ResponseReasonCode = responseData[2];
        response.ResponseReasonText = responseData[3];
        response.ResponseSubCode = responseData[1];
        response.HighRiskResponse = false;
        // High risk ends up true only for a declined response whose reason code is 4 or 41; every
        // other reply leaves it false.
        response.HighRiskResponse = response.HighRiskResponse || (response.ResponseCode == ResponseCode.Declined && response.ResponseReasonCode == "4");
        response.HighRiskResponse = response.HighRiskResponse || (response.ResponseCode == ResponseCode.Declined && response.ResponseReasonCode == "41");

        // These lines write the results into the caller's transaction object as well as into the
        // returned response.
        transaction.AuthCode = responseData[4];
        transaction.MerchantTransactionID = responseData[6];
        transaction.Success = response.Success;
        
        return response;
    }

    private static NameValueCollection BuildPostData(IMerchant merchant, ICustomer customer, ITransaction transaction) {
        NameValueCollection values = new NameValueCollection();

        values.Add("x_login", merchant.MerchantLogin);
        values.Add("x_tran_key", merchant.TransactionKey);
        // Boolean settings go out as the text TRUE or FALSE.
        values.Add("x_test_request", merchant.TestMode ? "TRUE" : "FALSE");
        values.Add("x_email_customer", merchant.EmailCustomer ? "TRUE" : "FALSE");

        values.Add("x_version", "3.1");
        values.Add("x_delim_data", "TRUE");
        values.Add("x_delim_char", delimiter.ToString());
        values.Add("x_relay_response", "FALSE");

        values.Add("x_type", transaction.TransactionType.ToString());
        values.Add("x_method", "CC");
        // Invariant culture keeps a dot as the decimal separator whatever the machine's locale:
        // 12.5 becomes "12.50".
        values.Add("x_amount", transaction.Amount.ToString("F2", CultureInfo.InvariantCulture));
        values.Add("x_currency_code", "USD");

        values.Add("x_card_num", GetCardNumber(transaction));
        values.Add("x_exp_date", transaction.Expiration);
        values.Add("x_card_code", transaction.CvvCode);

        // Types that act on an earlier transaction send that transaction's ID, and CAPTURE_ONLY
        // sends an existing auth code instead; other types send neither field.
        if (transaction.TransactionType == TransactionType.CREDIT
         || transaction.TransactionType == TransactionType.VOID
         || transaction.TransactionType == TransactionType.PRIOR_AUTH_CAPTURE) {
            values.Add("x_trans_id", transaction.ReferenceTransactionID);
        }
        else if (transaction.TransactionType == TransactionType.CAPTURE_ONLY) {
            values.Add("x_auth_code", transaction.AuthCode);
        }

        values.Add("x_first_name", customer.FirstName);
        values.Add("x_last_name", customer.LastName);
        values.Add("x_company", customer.Company);
        values.Add("x_address", customer.Address);
        values.Add("x_city", customer.City);
        values.Add("x_state", customer.State);
        values.Add("x_zip", customer.Zip);
        values.Add("x_country", customer.Country);
        values.Add("x_phone", customer.Phone);
        values.Add("x_cust_id", customer.CustomerId);
        values.Add("x_customer_ip", transaction.IPAddress);

        return values;
    }

    private static string GetCardNumber(ITransaction transaction) {
        string normalNumber = transaction.CardNumber;
        normalNumber = TextFunctions.NormalizeDigits(normalNumber);

        if (transaction.TransactionType == TransactionType.CREDIT) {
            // For CREDIT only the last four characters are sent: if NormalizeDigits returns
            // "0000111122223333", the result is "3333". A result shorter than four characters
            // makes Substring throw.
            return normalNumber.Substring(normalNumber.Length - 4);
        }
        return normalNumber;
    }

    public string MerchantLogin {
        get { return merchantLogin; }
        set { merchantLogin = value; }
    }

    public string MerchantTransactionKey {
        get { return merchantTransactionKey; }
        set { merchantTransactionKey = value; }
    }
}
