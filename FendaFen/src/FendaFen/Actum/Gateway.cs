/*
 * Sends bank-account billings and status queries to the Actum processor as form posts and turns
 * its text replies into Response and StatusResponse objects. BillNewACH maps a
 * NewCheckingORSavingsBillingRequest onto form keys, and GetStatus asks about an earlier billing
 * by its history ID. Both post through UploadValues to BaseUrl and read the reply as key=value
 * lines, keeping the keys they know and ignoring the rest. No state is kept between calls, apart
 * from the process-wide TLS setting that UploadValues changes.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using FendaFen.Actum.ImportModels;

namespace FendaFen.Actum
{
    public static class Gateway
    {
        private const string _baseUrl = "https://join.actumprocessing.com/cgi-bin/dbs/man_trans.cgi";

        /// <summary>
        /// The processor's address: the ACTUM_URL environment setting when set (e.g. a stand-in on
        /// this machine), otherwise the constant above.
        /// </summary>
        public static string BaseUrl => Environment.GetEnvironmentVariable("ACTUM_URL") ?? _baseUrl;

        /// <summary>
        /// Returns null when the post fails or the reply is empty, because UploadValues turns any
        /// exception into an empty string. Otherwise it returns a Response built from whichever
        /// keys came back, so a reply with no status line leaves Success false.
        /// </summary>
        public static Response BillNewACH(NewCheckingORSavingsBillingRequest orderRequest)
        {
            var nvc = new NameValueCollection();
            nvc.Add("parent_id", orderRequest.ParentID);
            nvc.Add("sub_id", orderRequest.SubID);
            nvc.Add("pmt_type", "chk");

            nvc.Add("custname", orderRequest.CustomerName);
            nvc.Add("companyname", orderRequest.CompanyName);
            nvc.Add("custemail", orderRequest.CustomerEmail);
            nvc.Add("custaddress1", orderRequest.CustomerAddress1);
            nvc.Add("custaddress2", orderRequest.CustomerAddress2);
            nvc.Add("custcity", orderRequest.CustomerCity);
            nvc.Add("custstate", orderRequest.CustomerState);
            nvc.Add("custzip", orderRequest.CustomerZip);
            nvc.Add("custphone", orderRequest.CustomerPhone);
            nvc.Add("custssn", orderRequest.CustomerSSN);
            // birth_date is left out entirely when empty, while every other customer field is
            // always added.
            if (!string.IsNullOrEmpty(orderRequest.BirthDate)) nvc.Add("birth_date", orderRequest.BirthDate);

            nvc.Add("acct_type", orderRequest.IsChecking ? "C" : "S");
            // AccountNumber must be non-null. Spaces and dashes are removed, so "1234-5678 90" is
            // sent as "1234567890"; the routing number goes as given.
            nvc.Add("chk_acct", orderRequest.AccountNumber.Replace(" ", "").Replace("-", ""));
            nvc.Add("chk_aba", orderRequest.RoutingNumber);

            // Amounts go out with exactly two decimals, so 12.5 becomes "12.50".
            nvc.Add("initial_amount", orderRequest.InitialAmount.ToString("F2"));
            nvc.Add("recur_amount", orderRequest.RecurringAmount.ToString("F2"));
            // The cycle is sent as its numeric value, e.g. Monthly as "2" and One_Time_Billing as
            // "-1".
            nvc.Add("billing_cycle", ((int)orderRequest.BillingCycle).ToString());
            nvc.Add("days_til_recur", orderRequest.DaysUntilRecur.ToString());
            nvc.Add("max_num_billing", orderRequest.MaxNumberBillings.ToString());

            nvc.Add("ip_forward", orderRequest.ClientIPAddress);
            nvc.Add("merordernumber", orderRequest.MerchantOrderNumber);
            nvc.Add("action_code", orderRequest.ActionCode);

            nvc.Add("creditflag", orderRequest.IsCredit ? "1" : "");
            // Only these four modifiers add trans_modifier. Any other value leaves the key out,
            // while Normal sends it empty.
            switch (orderRequest.TransactionModifier)
            {
                case TransactionModifier.SameDay:
                    nvc.Add("trans_modifier", "S");
                    break;
                case TransactionModifier.NsfRetry:
                    nvc.Add("trans_modifier", "Y");
                    break;
                case TransactionModifier.PreNote:
                    nvc.Add("trans_modifier", "N");
                    break;
                case TransactionModifier.Normal:
                    nvc.Add("trans_modifier", "");
                    break;
            }
            // DateTime.MinValue is the request's default and means no future date, so
            // futureinitial is omitted.
            if (orderRequest.FutureDate != DateTime.MinValue) nvc.Add("futureinitial", orderRequest.FutureDate.ToString("MM/dd/yyyy"));
            nvc.Add("retry_fee_amt", orderRequest.RetryFeeAmount.ToString("F2"));
            nvc.Add("idempotence", orderRequest.IdempotenceID);

            var resultString = UploadValues(BaseUrl, nvc);

            if (string.IsNullOrEmpty(resultString))
                return null;

            var toReturn = new Response();
            // The reply is split into non-blank lines. A line with no '=', or whose value itself
            // contains '=', does not split into exactly two parts and is skipped.
            var resultPieces = resultString.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var resultPiece in resultPieces)
            {
                var resultParts = resultPiece.Split('=');
                if (resultParts.Length != 2) continue;
                switch (resultParts[0])
                {
                    case "duplicatetrans":
                        toReturn.Duplicate = resultParts[1] == "1";
                        break;
                    case "status":
                        // Only the exact text "Accepted" sets Success; "status=Accepted" gives
                        // true and any other value gives false.
                        toReturn.Success = resultParts[1] == "Accepted";
                        break;
                    case "reason":
                        toReturn.Reason = resultParts[1];
                        break;
                    case "order_id":
                        toReturn.OrderID = long.Parse(resultParts[1]);
                        break;
                    case "history_id":
                        toReturn.HistoryID = long.Parse(resultParts[1]);
                        break;
                    case "consumer_unique":
                        toReturn.ConsumerUnique = resultParts[1];
                        break;
                    case "authcode":
                        toReturn.AuthCode = resultParts[1];
                        break;
                }
            }

            return toReturn;
        }

        /// <summary>
        /// Looks up the current state of an earlier billing by the history ID that BillNewACH
        /// returned, using account credentials rather than the parent and sub IDs. A failed post
        /// yields an empty reply, which leaves both statuses NotSet.
        /// </summary>
        public static StatusResponse GetStatus(string username, string password, string historyID)
        {
            var resultString = UploadValues(BaseUrl, new NameValueCollection
            {
                { "username", username },
                { "password", password },
                { "action_code", "A" },
                { "prev_history_id", historyID },
            });

            var toReturn = new StatusResponse();

            var resultPieces = resultString.Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var resultPiece in resultPieces)
            {
                var resultParts = resultPiece.Split('=');
                if (resultParts.Length != 2) continue;
                // Unrecognised status text maps to Error, while a reply without curr_status leaves
                // NotSet. If the key repeats, the last line wins.
                if (resultParts[0] == "curr_status")
                {
                    switch (resultParts[1])
                    {
                        case "PreAuth":
                            toReturn.BillingStatus = BillingStatus.PreAuth;
                            break;
                        case "Settled":
                            toReturn.BillingStatus = BillingStatus.Settled;
                            break;
                        case "Returned":
                            toReturn.BillingStatus = BillingStatus.Returned;
                            break;
                        case "Declined":
                            toReturn.BillingStatus = BillingStatus.Declined;
                            break;
                        default:
                            toReturn.BillingStatus = BillingStatus.Error;
                            break;
                    }
                }
                if (resultParts[0] == "origination_status")
                {
                    switch (resultParts[1])
                    {
                        case "Originated":
                            toReturn.OriginationStatus = OriginationStatus.Originated;
                            break;
                        case "Pending":
                            toReturn.OriginationStatus = OriginationStatus.Pending;
                            break;
                        default:
                            toReturn.OriginationStatus = OriginationStatus.NotSet;
                            break;
                    }
                }
            }
            return toReturn;
        }

        /// <summary>
        /// Posts the values as a form to uri and decodes the reply as ASCII. Any exception, network
        /// or HTTP error alike, is caught and reported as an empty string, and both callers rely on
        /// that.
        /// </summary>
        private static string UploadValues(string uri, NameValueCollection data)
        {
            try
            {
                var wc = new WebClient();
                wc.Encoding = Encoding.ASCII;
                // This sets TLS 1.2 for the whole process, not just this client, and repeats it on
                // every call.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                var response = wc.UploadValues(uri, data);
                return Encoding.ASCII.GetString(response);
            }
            catch
            {
                return "";
            }
        }
    }
}
