using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using Evlatia;
using Xunit;

namespace Moneylender.Tests.NyxLicensing
{
    public class LicenseManagerTests : IDisposable
    {
        /// <summary>
        /// The program's licence manager with its licence file in a test folder and, when given, a hardware
        /// signature in place of WMI (which Mono lacks); it keeps the messages it would show.
        /// </summary>
        class Machine : LicenseManager
        {
            readonly string file, signature;
            public readonly List<string> Shown = new List<string>();

            public Machine(string file, string signature = null)
                : base("Moneylender Professional\\config300.dat", new Guid("6f1c3f4e-8d52-4a0b-9a55-2c7de1b0a111"), true)
            {
                this.file = file;
                this.signature = signature;
            }

            public override string ConfigFile => file;
            protected override string GetHardwareSignature() => signature ?? base.GetHardwareSignature();
            protected override void ShowMessage(string message) => Shown.Add(message);
        }

        readonly ActivationServer.ActivationServer server = new ActivationServer.ActivationServer(FreePort());
        readonly string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        readonly string file;

        public LicenseManagerTests()
        {
            Directory.CreateDirectory(folder);
            file = Path.Combine(folder, "config300.dat");
            Environment.SetEnvironmentVariable("NYX_ACTIVATION_SERVER", server.Url);
        }

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("NYX_ACTIVATION_SERVER", null);
            server.Dispose();
            Directory.Delete(folder, true);
        }

        static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }

        [Fact]
        public void SilentCheckOnThisMachineIsNotLicensed()
        {
            var manager = new Machine(file);

            manager.CheckLicenseInBackground();

            Assert.False(manager.CheckLicense());
            var check = Assert.Single(server.Requests);
            Assert.Equal("check", check["com"]);
            Assert.Equal("6f1c3f4e-8d52-4a0b-9a55-2c7de1b0a111", check["prod"]);
        }

        [Fact]
        public void ActivationShowsTheServersRefusal()
        {
            var manager = new Machine(file, "CPU-1 DISK-1");
            manager.CheckLicense();
            bool activated = false;
            manager.LicenseActivated += (s, e) => activated = true;
            manager.EmailAddress = "ann@example.com";
            manager.Password = "secret";

            manager.DoSomething.Execute("runfunc");

            var post = server.Requests.Single();
            Assert.Equal("activate", post["com"]);
            Assert.Equal(File.ReadAllLines(file)[0], post["key"]);
            Assert.Equal("No licence is available to ann@example.com on this server: it activates none.", Assert.Single(manager.Shown));
            Assert.False(activated);
            Assert.False(manager.CheckLicense());
        }

        [Fact]
        public void UpdateCheckReadsTheVersionAnswer()
        {
            server.Latest = new Version(3, 2, 0, 7);
            var manager = new Machine(file, "CPU-1 DISK-1");

            Assert.True(manager.CheckForUpdate(new Version(3, 2, 0, 6)));
            Assert.False(manager.CheckForUpdate(new Version(3, 2, 0, 7)));
            Assert.Equal("3.2.0.6", server.Requests[0]["ver"]);
        }

        [Fact]
        public void StoredKeyOfAnotherMachineIsRejected()
        {
            Assert.False(new Machine(file, "CPU-1 DISK-1").CheckLicense());
            string thisMachine = File.ReadAllLines(file)[0];
            Assert.False(new Machine(file, "CPU-1 DISK-1").CheckLicense());
            Assert.Equal(thisMachine, File.ReadAllLines(file)[0]);

            Assert.False(new Machine(file, "CPU-2 DISK-2").CheckLicense());

            Assert.NotEqual(thisMachine, File.ReadAllLines(file)[0]);
        }
    }
}
