using System;
using System.Collections.Generic;
using System.Data;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Evlatia.Network;
using Nyx.Network;
using Nyx.Server;
using Xunit;

namespace Moneylender.Tests.Evlatia
{
    public class NetworkTaskTests : IDisposable
    {
        /// <summary>
        /// Answers "prefix + message", keeps what it got; "throw" throws, "sleep" waits a second.
        /// </summary>
        private class TestTask : MultitaskHandler
        {
            private readonly short type;
            private readonly string prefix;
            public readonly List<string> Received = new List<string>();

            public TestTask(short type, MultitaskRoles role, string prefix) : base(role)
            {
                this.type = type;
                this.prefix = prefix;
            }

            public override short TaskType => type;

            public override byte[] ServerHandleData(byte[] data)
            {
                string text = Encoding.UTF8.GetString(data);
                lock (Received)
                    Received.Add(text);
                if (text == "throw")
                    throw new InvalidOperationException();
                if (text == "sleep")
                    Thread.Sleep(1000);
                return Encoding.UTF8.GetBytes(prefix + text);
            }

            public string Ask(string text, int timeoutMs = DefaultTimeout)
            {
                byte[] reply = SendWaitForReply(Encoding.UTF8.GetBytes(text), timeoutMs);
                return reply.SequenceEqual(TaskSignals.ErrorSignal) ? null : Encoding.UTF8.GetString(reply);
            }

            public void Tell(string text) => SendCommand(Encoding.UTF8.GetBytes(text));
        }

        private readonly MultitaskServer server = new MultitaskServer(IPAddress.Loopback, 0);
        private readonly List<TestTask> served = new List<TestTask>();
        private readonly NyxConnection connection = new NyxConnection();

        public NetworkTaskTests()
        {
            server.RegisterTask(1, c => Serve(new TestTask(1, MultitaskRoles.Server, "one:")));
            server.RegisterTask(2, c => Serve(new TestTask(2, MultitaskRoles.Server, "two:")));
            server.Start();
            connection.Connect(server.LocalEndpoint);
        }

        private TestTask Serve(TestTask task)
        {
            lock (served)
                served.Add(task);
            return task;
        }

        public void Dispose()
        {
            connection.Close();
            server.Stop();
        }

        [Fact]
        public void ClientAndServerTasksExchangeRequestsAndReplies()
        {
            var channel = new MultitaskChannel(MultitaskRoles.Producer);
            connection.RegisterService(channel);
            var client = new TestTask(1, MultitaskRoles.Client, "client:");
            connection.RegisterService(client);

            Assert.True(Guid.TryParse(channel.GetSessionId(), out _));
            Assert.Equal("one:hi", client.Ask("hi"));
            client.Tell("note");
            Assert.Equal("one:again", client.Ask("again"));

            TestTask serverTask = served.Single();
            Assert.Equal(new[] { "hi", "note", "again" }, serverTask.Received);
            Assert.Equal(channel.GetSessionId(), serverTask.Connection.SessionId);
            Assert.Same(server, serverTask.Server);
            Assert.Equal(client.LocalIndex, serverTask.RemoteIndex);
            // The side that accepted the connection asks the side that made it.
            Assert.Equal("client:back", serverTask.Ask("back"));

            // A task taken off the connection is gone on both sides; a new one gets a new server task.
            client.Disconnect("closing connection");
            Assert.Null(client.Ask("lost"));
            var second = new TestTask(1, MultitaskRoles.Client, "client:");
            connection.RegisterService(second);
            Assert.Equal("one:new", second.Ask("new"));
            Assert.Equal(2, served.Count);
            Assert.Null(serverTask.Connection);
        }

        [Fact]
        public async Task TwoTasksShareOneConnection()
        {
            var one = new TestTask(1, MultitaskRoles.Client, "");
            var two = new TestTask(2, MultitaskRoles.Client, "");
            connection.RegisterService(one);
            connection.RegisterService(two);

            var runs = new[] { one, two }.Select(task => Task.Run(() =>
                Enumerable.Range(0, 50).All(i => task.Ask(i.ToString()) == (task == one ? "one:" : "two:") + i))).ToArray();

            Assert.All(await Task.WhenAll(runs), Assert.True);
            Assert.Equal(new short[] { 1, 2 }, served.Select(t => t.TaskType).OrderBy(t => t));
        }

        [Fact]
        public void UnansweredRequestsGiveTheErrorSignal()
        {
            var client = new TestTask(1, MultitaskRoles.Client, "");
            var unserved = new TestTask(9, MultitaskRoles.Client, "");
            connection.RegisterService(client);
            connection.RegisterService(unserved);

            Assert.Null(unserved.Ask("anyone?"));
            Assert.Null(client.Ask("throw"));
            Assert.Null(client.Ask("sleep", 200));
            // The late reply to the request that timed out is not taken for the next one.
            Assert.Equal("one:after", client.Ask("after"));
            Assert.Equal(ConnectionState.Open, connection.GetState());
        }

        [Fact]
        public async Task ClosedPeerIsReported()
        {
            var client = new TestTask(1, MultitaskRoles.Client, "");
            connection.RegisterService(client);
            Assert.Equal("one:up", client.Ask("up"));

            var watch = Stopwatch.StartNew();
            var pending = Task.Run(() => client.Ask("sleep"));
            Thread.Sleep(200);
            server.Stop();

            Assert.Null(await pending);
            Assert.True(watch.ElapsedMilliseconds < 5000);
            Assert.NotEqual(ConnectionState.Open, connection.GetState());
            Assert.Null(client.Ask("down"));
        }
    }
}
