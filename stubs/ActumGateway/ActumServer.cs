// Stand-in for the Actum ACH processor (join.actumprocessing.com, cgi-bin/dbs/man_trans.cgi), for tests
// and trials on this machine. An HTTP server on 127.0.0.1 that takes the same form posts as the real
// processor: a new check billing (BillNewACH) or a status lookup by history id (GetStatus). It checks
// the posted fields, keeps the billings in memory and answers in the processor's key=value lines;
// a billing with a bad field (e.g. a routing number failing the ABA check digit) is Declined.
// Start: mono ActumGateway.exe [port] (default 8181), then set ACTUM_URL to the address it prints.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace ActumGateway
{
    public class ActumServer : IDisposable
    {
        class Billing { public long OrderID, HistoryID; public string Status, Origination, Reply; }

        readonly HttpListener listener = new HttpListener();
        readonly Dictionary<long, Billing> byHistory = new Dictionary<long, Billing>();
        readonly Dictionary<string, Billing> byIdempotence = new Dictionary<string, Billing>();
        long lastOrder = 1000, lastHistory = 5000;

        public string Url { get; }

        public ActumServer(int port)
        {
            Url = "http://127.0.0.1:" + port + "/cgi-bin/dbs/man_trans.cgi";
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            using (var server = new ActumServer(args.Length > 0 ? int.Parse(args[0]) : 8181))
            {
                Console.WriteLine("Actum stand-in at " + server.Url + " (set ACTUM_URL to it); Enter stops.");
                Console.ReadLine();
            }
        }

        void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext context;
                try { context = listener.GetContext(); } catch { return; }
                string body = new StreamReader(context.Request.InputStream, Encoding.ASCII).ReadToEnd();
                var fields = body.Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2))
                    .ToDictionary(p => Decode(p[0]), p => p.Length > 1 ? Decode(p[1]) : "");
                byte[] reply;
                lock (byHistory)
                    reply = Encoding.ASCII.GetBytes(fields.ContainsKey("prev_history_id") ? Status(fields) : Bill(fields));
                context.Response.ContentType = "text/plain";
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        static string Decode(string s) => Uri.UnescapeDataString(s.Replace('+', ' '));

        static string Field(Dictionary<string, string> f, string name) => f.TryGetValue(name, out var v) ? v : "";

        string Bill(Dictionary<string, string> f)
        {
            string idempotence = Field(f, "idempotence");
            if (idempotence != "" && byIdempotence.TryGetValue(idempotence, out var earlier))
                return "duplicatetrans=1\r\n" + earlier.Reply;

            string reason = Check(f, out DateTime future);
            var billing = new Billing { OrderID = ++lastOrder, HistoryID = ++lastHistory };
            if (reason == null)
            {
                // Preauthorizations and checks stay PreAuth; a future initial date is not yet originated.
                billing.Status = new[] { "A", "F", "E" }.Contains(Field(f, "action_code")) ? "PreAuth" : "Settled";
                billing.Origination = future > DateTime.Today ? "Pending" : "Originated";
            }
            else
            {
                billing.Status = "Declined";
                billing.Origination = "Pending";
            }
            billing.Reply = "status=" + (reason == null ? "Accepted" : "Declined") + "\r\n" +
                "order_id=" + billing.OrderID + "\r\nhistory_id=" + billing.HistoryID + "\r\n" +
                "authcode=" + (reason == null ? "A" + billing.HistoryID : "") + "\r\n" +
                "consumer_unique=" + Field(f, "parent_id") + "-" + Field(f, "chk_aba") + Field(f, "chk_acct") + "\r\n" +
                "reason=" + (reason ?? "") + "\r\n";
            byHistory[billing.HistoryID] = billing;
            if (idempotence != "") byIdempotence[idempotence] = billing;
            return billing.Reply;
        }

        static string Check(Dictionary<string, string> f, out DateTime future)
        {
            future = DateTime.MinValue;
            if (Field(f, "parent_id") == "" || Field(f, "sub_id") == "") return "Missing merchant account";
            if (Field(f, "pmt_type") != "chk") return "Invalid payment type";
            if (Field(f, "custname").Trim() == "") return "Missing customer name";
            if (Field(f, "acct_type") != "C" && Field(f, "acct_type") != "S") return "Invalid account type";
            string account = Field(f, "chk_acct");
            if (account.Length < 4 || account.Length > 17 || !account.All(char.IsDigit)) return "Invalid account number";
            if (!IsRoutingNumber(Field(f, "chk_aba"))) return "Invalid routing number";
            if (!decimal.TryParse(Field(f, "initial_amount"), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal initial) || initial < 0)
                return "Invalid amount";
            if (!int.TryParse(Field(f, "billing_cycle"), out int cycle) || cycle == 0 || cycle < -1 || cycle > 8) return "Invalid billing cycle";
            if (cycle != -1 && (!decimal.TryParse(Field(f, "recur_amount"), NumberStyles.Number, CultureInfo.InvariantCulture, out decimal recur) || recur <= 0))
                return "Invalid recurring amount";
            if (f.ContainsKey("futureinitial") && !DateTime.TryParseExact(f["futureinitial"], "MM/dd/yyyy", CultureInfo.InvariantCulture, DateTimeStyles.None, out future))
                return "Invalid future date";
            return null;
        }

        /// <summary>
        /// Nine digits whose ABA check digit sum 3·(d1+d4+d7) + 7·(d2+d5+d8) + (d3+d6+d9) ends in 0.
        /// </summary>
        static bool IsRoutingNumber(string aba)
        {
            if (aba.Length != 9 || !aba.All(char.IsDigit)) return false;
            int[] weights = { 3, 7, 1 };
            return Enumerable.Range(0, 9).Sum(i => (aba[i] - '0') * weights[i % 3]) % 10 == 0;
        }

        string Status(Dictionary<string, string> f)
        {
            if (Field(f, "username") == "" || Field(f, "password") == "" || Field(f, "action_code") != "A")
                return "status=Declined\r\nreason=Invalid login\r\n";
            if (!long.TryParse(Field(f, "prev_history_id"), out long history) || !byHistory.TryGetValue(history, out var billing))
                return "status=Declined\r\nreason=Unknown history id\r\n";
            return "curr_status=" + billing.Status + "\r\norigination_status=" + billing.Origination + "\r\n";
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
