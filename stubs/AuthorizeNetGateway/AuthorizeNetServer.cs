// Stand-in for the Authorize.Net card gateway (secure2.authorize.net/gateway/transact.dll, AIM 3.1),
// for tests and trials on this machine. An HTTP server on 127.0.0.1 that takes the AIM form post,
// checks the posted fields, keeps the transactions in memory (so captures, voids and credits must
// name an earlier one) and answers one '|'-delimited line of 55 fields: [0] response code (1 approved,
// 2 declined, 3 error), [1] subcode, [2] reason code, [3] reason text, [4] auth code, [5] AVS code,
// [6] transaction id, [9..21] the request's values, [38] card code result, [50] masked card number.
// Start: mono AuthorizeNetGateway.exe [port] (default 8182), then set AUTHORIZENET_URL to the address it prints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace AuthorizeNetGateway
{
    public class AuthorizeNetServer : IDisposable
    {
        class Transaction { public string Type, LastFour; public decimal Amount, Credited; public bool Captured, Voided; }

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<string, Transaction> transactions = new Dictionary<string, Transaction>();
        long lastId = 60000000000;

        public string Url { get; }

        public AuthorizeNetServer(int port)
        {
            Url = "http://127.0.0.1:" + port + "/gateway/transact.dll";
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            using (var server = new AuthorizeNetServer(args.Length > 0 ? int.Parse(args[0]) : 8182))
            {
                Console.WriteLine("Authorize.Net stand-in at " + server.Url + " (set AUTHORIZENET_URL to it); Enter stops.");
                Console.ReadLine();
            }
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch { return; }
                string body = new StreamReader(context.Request.InputStream, Encoding.UTF8).ReadToEnd();
                var fields = body.Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2))
                    .ToDictionary(p => Decode(p[0]), p => p.Length > 1 ? Decode(p[1]) : "");
                byte[] reply;
                lock (transactions)
                    reply = Encoding.UTF8.GetBytes(Handle(fields));
                context.Response.ContentType = "text/plain";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        static string Field(Dictionary<string, string> f, string name) => f.TryGetValue(name, out var v) ? v : "";

        string Handle(Dictionary<string, string> f)
        {
            var r = new string[55];
            for (int i = 0; i < r.Length; i++) r[i] = "";
            string[] echoed = { "x_amount", "x_method", "x_type", "x_cust_id", "x_first_name", "x_last_name", "x_company",
                "x_address", "x_city", "x_state", "x_zip", "x_country", "x_phone" };
            for (int i = 0; i < echoed.Length; i++) r[9 + i] = Field(f, echoed[i]);
            string card = Field(f, "x_card_num");
            r[50] = card.Length >= 4 ? "XXXX" + card.Substring(card.Length - 4) : "";

            string[] error = Check(f, out Transaction referenced, out decimal amount);
            if (error != null)
            {
                r[0] = error[0]; r[1] = "1"; r[2] = error[1]; r[3] = error[2]; r[6] = "0";
                if (error[1] == "44") r[38] = "N";
                return string.Join("|", r);
            }

            string type = Field(f, "x_type"), id = (++lastId).ToString();
            if (type == "VOID") referenced.Voided = true;
            if (type == "PRIOR_AUTH_CAPTURE") referenced.Captured = true;
            if (type == "CREDIT") referenced.Credited += amount;
            if (type != "VOID" && type != "PRIOR_AUTH_CAPTURE")
                transactions[id] = new Transaction { Type = type, Amount = amount, LastFour = r[50].Replace("XXXX", ""), Captured = type != "AUTH_ONLY" };
            r[0] = "1"; r[1] = "1"; r[2] = "1"; r[3] = "This transaction has been approved.";
            r[4] = type == "CAPTURE_ONLY" ? Field(f, "x_auth_code") : "A" + id.Substring(id.Length - 5);
            r[5] = Field(f, "x_address") != "" && Field(f, "x_zip") != "" ? "Y" : "P";
            r[6] = id;
            r[38] = Field(f, "x_card_code") != "" ? "M" : "";
            return string.Join("|", r);
        }

        /// <summary>
        /// Null when the request may be approved, else { response code, reason code, reason text }.
        /// </summary>
        string[] Check(Dictionary<string, string> f, out Transaction referenced, out decimal amount)
        {
            referenced = null;
            amount = 0;
            string type = Field(f, "x_type"), card = Field(f, "x_card_num");
            if (Field(f, "x_login") == "" || Field(f, "x_tran_key") == "")
                return new[] { "3", "13", "The merchant login ID or password is invalid or the account is inactive." };
            if (Field(f, "x_version") != "3.1" || Field(f, "x_delim_data") != "TRUE" || Field(f, "x_delim_char") != "|")
                return new[] { "3", "3", "The gateway does not support this request format." };
            if (!new[] { "AUTH_CAPTURE", "AUTH_ONLY", "CAPTURE_ONLY", "CREDIT", "PRIOR_AUTH_CAPTURE", "VOID" }.Contains(type))
                return new[] { "3", "3", "The transaction type is invalid." };
            if (type != "VOID" && (!decimal.TryParse(Field(f, "x_amount"), NumberStyles.Number, CultureInfo.InvariantCulture, out amount) || amount <= 0))
                return new[] { "3", "5", "A valid amount is required." };

            if (type == "CREDIT" || type == "VOID" || type == "PRIOR_AUTH_CAPTURE")
            {
                if (!transactions.TryGetValue(Field(f, "x_trans_id"), out referenced) || referenced.Voided)
                    return new[] { "3", "16", "The transaction cannot be found." };
                if (type == "PRIOR_AUTH_CAPTURE" && (referenced.Type != "AUTH_ONLY" || referenced.Captured))
                    return new[] { "3", "16", "The transaction cannot be found." };
                if (type == "PRIOR_AUTH_CAPTURE" && amount > referenced.Amount)
                    return new[] { "3", "47", "The amount requested for settlement cannot be greater than the original amount authorized." };
                if (type == "CREDIT" && (!referenced.Captured || referenced.Type == "CREDIT" || referenced.LastFour != card))
                    return new[] { "3", "54", "The referenced transaction does not meet the criteria for issuing a credit." };
                if (type == "CREDIT" && referenced.Credited + amount > referenced.Amount)
                    return new[] { "3", "55", "The sum of credits against the referenced transaction would exceed the original debit amount." };
                return null;
            }

            if (!IsCardNumber(card)) return new[] { "3", "6", "The credit card number is invalid." };
            string exp = Field(f, "x_exp_date").Replace("/", "").Replace("-", "");
            if (!DateTime.TryParseExact(exp, new[] { "MMyy", "MMyyyy" }, CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime expires))
                return new[] { "3", "7", "The credit card expiration date is invalid." };
            if (expires.AddMonths(1) <= DateTime.Today) return new[] { "3", "8", "The credit card has expired." };
            if (type == "CAPTURE_ONLY" && Field(f, "x_auth_code") == "")
                return new[] { "3", "33", "x_auth_code cannot be left blank." };
            string code = Field(f, "x_card_code");
            if (code != "" && (code.Length < 3 || code.Length > 4 || !code.All(char.IsDigit)))
                return new[] { "2", "44", "This transaction has been declined." };
            return null;
        }

        /// <summary>
        /// 13 to 19 digits passing the Luhn check.
        /// </summary>
        static bool IsCardNumber(string card)
        {
            if (card.Length < 13 || card.Length > 19 || !card.All(char.IsDigit)) return false;
            int sum = 0;
            for (int i = 0; i < card.Length; i++)
            {
                int d = card[card.Length - 1 - i] - '0';
                if (i % 2 == 1) d = d * 2 > 9 ? d * 2 - 9 : d * 2;
                sum += d;
            }
            return sum % 10 == 0;
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
