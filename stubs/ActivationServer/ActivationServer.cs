// Stand-in for the maker's licence activation server (008 Evlatia.LicenseManager), for tests and trials on
// this machine. An HTTP server on 127.0.0.1 that takes the same form posts as the real one and ALWAYS
// REFUSES: it holds no licences and makes no activation key.
//   com=activate -> a refusal text, which the program shows to the user as it stands;
//   com=version  -> the latest version as four little-endian Int32 (major, minor, build, revision): the one
//                   given at start, or else the version the caller sent (nothing newer);
//   com=check    -> an empty answer (the program ignores it).
// Start: mono ActivationServer.exe [port] [latest version] (default 8183), then set NYX_ACTIVATION_SERVER
// to the address it prints.
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace ActivationServer
{
    public class ActivationServer : IDisposable
    {
        readonly HttpListener listener = new HttpListener();

        public string Url { get; }

        /// <summary>The version the update check is told of; null answers the caller's own version.</summary>
        public Version Latest { get; set; }

        /// <summary>The forms posted so far, in order.</summary>
        public List<NameValueCollection> Requests { get; } = new List<NameValueCollection>();

        public ActivationServer(int port)
        {
            Url = "http://127.0.0.1:" + port + "/Activation.aspx";
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public static void Main(string[] args)
        {
            using (var server = new ActivationServer(args.Length > 0 ? int.Parse(args[0]) : 8183))
            {
                if (args.Length > 1) server.Latest = new Version(args[1]);
                Console.WriteLine("Activation stand-in at " + server.Url + " (set NYX_ACTIVATION_SERVER to it); Enter stops.");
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
                var form = new NameValueCollection();
                foreach (var pair in body.Split('&').Where(p => p.Length > 0).Select(p => p.Split(new[] { '=' }, 2)))
                    form.Add(WebUtility.UrlDecode(pair[0]), pair.Length > 1 ? WebUtility.UrlDecode(pair[1]) : "");
                lock (Requests) Requests.Add(form);
                byte[] reply = Answer(form);
                context.Response.OutputStream.Write(reply, 0, reply.Length);
                context.Response.Close();
            }
        }

        byte[] Answer(NameValueCollection form)
        {
            switch (form["com"])
            {
                case "activate":
                    if (string.IsNullOrEmpty(form["email"]) || string.IsNullOrEmpty(form["password"]))
                        return Encoding.UTF8.GetBytes("Enter the email address and password of your store account.");
                    return Encoding.UTF8.GetBytes("No licence is available to " + form["email"] + " on this server: it activates none.");
                case "version":
                    Version latest = Latest;
                    if (latest == null && !Version.TryParse(form["ver"] ?? "", out latest)) latest = new Version(0, 0, 0, 0);
                    return new[] { latest.Major, latest.Minor, Math.Max(latest.Build, 0), Math.Max(latest.Revision, 0) }
                        .SelectMany(BitConverter.GetBytes).ToArray();
                case "check":
                    return new byte[0];
                default:
                    return Encoding.UTF8.GetBytes("Unknown command.");
            }
        }

        public void Dispose()
        {
            listener.Close();
        }
    }
}
