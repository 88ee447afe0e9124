// Stand-in for the maker's cloud peer of IRS pay-and-file (003 Evlatia.Cloud.Transfers.MyIRSAuthorizeTaxes),
// for tests and trials on this machine. A server on 127.0.0.1 over the product's network framework
// (Nyx.Server.MultitaskServer) that serves task IRSAuthorizeTaxes:
//   certificate challenge (tunnel code 1) -> its certificate "CN=authority.example" and its RSA SHA-256
//       signature of the challenge. At start it makes its own root and that certificate, and trusts the
//       root in this user's Mono certificate store while it runs (removed again at stop);
//   pay-and-file (tunnel code 2) -> checks the filer's data and the FIRE file (750-character T ... F
//       records) and keeps the filing. It is a billing stand-in: it ANSWERS UNPAID ([0] and a message)
//       unless a test sets PaymentAccepted; then it answers [1]. Nothing is charged or sent to the IRS.
// Start: mono IrsCloudPeer.exe [port] (default 8184), then set EVLATIA_CLOUD to the address it prints.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using Evlatia;
using Evlatia.Cloud.Transfer;
using Evlatia.Network;
using Mono.Security.X509;
using Mono.Security.X509.Extensions;
using Nyx.Server;

namespace IrsCloudPeer
{
    public class IrsCloudPeer : IDisposable
    {
        /// <summary>One filing the peer was sent: the filer's fields in the order sent, and the FIRE text.</summary>
        public class Filing
        {
            public string[] Filer;
            public string Fire;
        }

        readonly MultitaskServer server;
        readonly RSACryptoServiceProvider rootKey = new RSACryptoServiceProvider(2048);
        readonly RSACryptoServiceProvider key = new RSACryptoServiceProvider(2048);
        readonly X509Certificate root;
        readonly byte[] certificate;

        /// <summary>host:port to put in EVLATIA_CLOUD.</summary>
        public string Address { get; }

        /// <summary>Set only by a test's own call: whether payments go through.</summary>
        public bool PaymentAccepted { get; set; }

        /// <summary>The filings taken so far, paid or not, in order.</summary>
        public List<Filing> Filings { get; } = new List<Filing>();

        public IrsCloudPeer(int port)
        {
            root = new X509Certificate(Issue("CN=IrsCloudPeer stand-in root", rootKey, true));
            certificate = Issue("CN=authority.example", key, false);
            X509StoreManager.NewCurrentUser.TrustedRoot.Import(root);
            server = new MultitaskServer(IPAddress.Loopback, port);
            server.RegisterTask((short)EvlatiaTaskRoles.IRSAuthorizeTaxes, connection => new PeerTask(this));
            server.Start();
            Address = "127.0.0.1:" + server.LocalEndpoint.Port;
        }

        public static void Main(string[] args)
        {
            using (var peer = new IrsCloudPeer(args.Length > 0 ? int.Parse(args[0]) : 8184))
            {
                Console.WriteLine("IRS cloud peer stand-in at " + peer.Address + " (set EVLATIA_CLOUD to it); Enter stops.");
                Console.ReadLine();
            }
        }

        public void Dispose()
        {
            server.Stop();
            X509StoreManager.NewCurrentUser.TrustedRoot.Remove(root);
        }

        byte[] Issue(string subject, RSA subjectKey, bool authority)
        {
            var builder = new X509CertificateBuilder(3)
            {
                SerialNumber = Guid.NewGuid().ToByteArray(),
                IssuerName = "CN=IrsCloudPeer stand-in root",
                SubjectName = subject,
                NotBefore = DateTime.UtcNow.AddDays(-1),
                NotAfter = DateTime.UtcNow.AddYears(1),
                SubjectPublicKey = subjectKey,
                Hash = "SHA256",
            };
            if (authority)
                builder.Extensions.Add(new BasicConstraintsExtension { CertificateAuthority = true });
            return builder.Sign(rootKey);
        }

        byte[] Answer(byte[] data)
        {
            int index = 1;
            switch (data[0])
            {
                case 1:
                    byte[] challenge = TunnelMessageData.UnpackByteArray(data, ref index);
                    var reply = new ByteBuffer();
                    reply.AppendDataWithLength(certificate);
                    reply.AppendDataWithLength(key.SignData(challenge, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
                    return reply.ToArray();
                case 2:
                    var filing = new Filing { Filer = Enumerable.Range(0, 8).Select(i => TunnelMessageData.UnpackString(data, ref index)).ToArray() };
                    filing.Fire = Encoding.ASCII.GetString(TunnelMessageData.UnpackByteArray(data, ref index));
                    string problem = Check(filing);
                    if (problem == null)
                    {
                        lock (Filings)
                            Filings.Add(filing);
                        problem = PaymentAccepted ? null : "The payment was not authorized.";
                    }
                    return problem == null ? new byte[] { 1 } : Refusal(problem);
                default:
                    return Refusal("Unknown request " + data[0] + ".");
            }
        }

        static byte[] Refusal(string message)
        {
            var reply = new TunnelMessageData();
            reply.SetTunnelCode(0);
            reply.AppendString(message);
            return reply.GetTunnelData();
        }

        /// <summary>What is wrong with a filing, or null: the company TIN and name are needed, and the
        /// FIRE file must be whole records of 750 characters, from a T record to an F record.</summary>
        static string Check(Filing filing)
        {
            if (filing.Filer[0].Length == 0 || filing.Filer[1].Length == 0)
                return "The company TIN and name are required.";
            string[] records = filing.Fire.Split(new[] { "\r\n" }, StringSplitOptions.None);
            if (records.Length < 3 || records.Last().Length != 0 || records.Take(records.Length - 1).Any(r => r.Length != 748))
                return "The FIRE file must be records of 750 characters.";
            if (records[0][0] != 'T' || records[records.Length - 2][0] != 'F')
                return "The FIRE file must begin with a T record and end with an F record.";
            return null;
        }

        class PeerTask : MultitaskHandler
        {
            readonly IrsCloudPeer peer;

            public PeerTask(IrsCloudPeer peer) : base(MultitaskRoles.Client)
            {
                this.peer = peer;
            }

            public override short TaskType => (short)EvlatiaTaskRoles.IRSAuthorizeTaxes;

            public override byte[] ServerHandleData(byte[] data) => peer.Answer(data);
        }
    }
}
