// Stand-in for the lender's SMTP server that statements are e-mailed through. It accepts mail on
// 127.0.0.1 and keeps each message as sent (its headers and MIME body). netDumbster, the package
// the tests would otherwise use, cannot take a message with an attachment under Mono: it reads
// private fields of the .NET Framework's System.Net.Mail classes that Mono's do not have.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace SmtpSink
{
    public sealed class SmtpSinkServer : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
        private readonly List<string> messages = new List<string>();

        /// <summary>
        /// Starts listening on a free port of 127.0.0.1.
        /// </summary>
        public SmtpSinkServer()
        {
            listener.Start();
            new Thread(Accept) { IsBackground = true }.Start();
        }

        public int Port => ((IPEndPoint)listener.LocalEndpoint).Port;

        /// <summary>
        /// The messages received so far, in order.
        /// </summary>
        public string[] Messages
        {
            get { lock (messages) return messages.ToArray(); }
        }

        /// <summary>
        /// Waits up to the given time for the given number of messages.
        /// </summary>
        public bool WaitForMessages(int count, int milliseconds)
        {
            lock (messages)
            {
                DateTime end = DateTime.Now.AddMilliseconds(milliseconds);
                while (messages.Count < count && DateTime.Now < end)
                    Monitor.Wait(messages, end - DateTime.Now);
                return messages.Count >= count;
            }
        }

        private void Accept()
        {
            try
            {
                while (true)
                {
                    TcpClient client = listener.AcceptTcpClient();
                    new Thread(() => Serve(client)) { IsBackground = true }.Start();
                }
            }
            catch (SocketException) { }
            catch (ObjectDisposedException) { }
        }

        /// <summary>
        /// One SMTP session: greeting, then a reply to each command; DATA reads the message up to
        /// the line holding a single dot, undoing the dot-stuffing of lines that start with one.
        /// </summary>
        private void Serve(TcpClient client)
        {
            using (client)
            using (var stream = client.GetStream())
            using (var reader = new StreamReader(stream, Encoding.ASCII))
            using (var writer = new StreamWriter(stream, Encoding.ASCII) { NewLine = "\r\n", AutoFlush = true })
            {
                writer.WriteLine("220 127.0.0.1 SMTP sink ready");
                string line;
                while ((line = reader.ReadLine()) != null)
                {
                    string command = line.Length < 4 ? line.ToUpperInvariant() : line.Substring(0, 4).ToUpperInvariant();
                    switch (command)
                    {
                        case "HELO":
                        case "EHLO":
                            writer.WriteLine("250 127.0.0.1");
                            break;
                        case "MAIL":
                        case "RCPT":
                        case "RSET":
                        case "NOOP":
                            writer.WriteLine("250 OK");
                            break;
                        case "DATA":
                            writer.WriteLine("354 End data with <CR><LF>.<CR><LF>");
                            var message = new StringBuilder();
                            while ((line = reader.ReadLine()) != null && line != ".")
                                message.Append(line.StartsWith(".") ? line.Substring(1) : line).Append("\r\n");
                            lock (messages)
                            {
                                messages.Add(message.ToString());
                                Monitor.PulseAll(messages);
                            }
                            writer.WriteLine("250 OK");
                            break;
                        case "QUIT":
                            writer.WriteLine("221 Bye");
                            return;
                        default:
                            writer.WriteLine("502 Command not implemented");
                            break;
                    }
                }
            }
        }

        public void Dispose() => listener.Stop();
    }
}
