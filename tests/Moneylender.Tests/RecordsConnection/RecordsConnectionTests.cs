using System;
using System.Collections.Generic;
using System.Net;
using MineDex;
using Moneylender.Tests.MineDex;
using Nyx.Network;
using Nyx.Server;
using Xunit;

namespace Moneylender.Tests.RecordsConnection
{
    public class RecordsConnectionTests
    {
        /// <summary>
        /// The records of a ReadAll/ReadSome/ReadFiltered reply: UInt32 count, then UInt16 length and a packed row each.
        /// </summary>
        private static List<Payment> Unpack(DataTable template, byte[] reply)
        {
            var list = new List<Payment>();
            int offset = 4;
            for (uint i = 0; i < BitConverter.ToUInt32(reply, 0); i++)
            {
                int length = BitConverter.ToUInt16(reply, offset);
                var row = new byte[length];
                Array.Copy(reply, offset + 2, row, 0, length);
                offset += 2 + length;
                list.Add((Payment)template.RecordFromBytes(row).ToObject(typeof(Payment)));
            }
            return list;
        }

        [Fact]
        public void ClientReadsAndWritesTheServedFile()
        {
            using (var t = new MineDexTestFile())
            {
                var file = t.Create("secret");
                file.EnsureTemplates(new List<DataTable> { new DataTable(typeof(Payment)) });
                var server = new MultitaskServer(IPAddress.Loopback, 0);
                server.RegisterTask(global::RecordsConnection.TaskID, c => new global::RecordsConnection(file));
                server.Start();
                var connection = new NyxConnection();
                try
                {
                    connection.Connect(server.LocalEndpoint);
                    var client = new global::RecordsConnection();
                    connection.RegisterService(client);
                    var errors = new List<string>();
                    client.CommunicationError += errors.Add;

                    client.LoadTemplates();
                    DataTable template = client.templates["Payment"];
                    short table = template.GetTableID();

                    var loan = Guid.NewGuid();
                    var payment = new Payment { LoanID = loan, Number = 4, Memo = "first", Amount = 12.5 };
                    client.WriteRecord(payment);
                    client.WriteRecord(new Payment { LoanID = Guid.NewGuid(), Number = 5, Memo = "other" });
                    Assert.NotEqual(Guid.Empty, payment.PaymentID);
                    Assert.Equal(2L, BitConverter.ToInt64(client.ReadCount(table), 0));

                    var read = (Payment)template.RecordFromBytes(client.ReadRecord(table, payment.PaymentID)).ToObject(typeof(Payment));
                    Assert.Equal(new object[] { loan, 4, "first", 12.5 }, new object[] { read.LoanID, read.Number, read.Memo, read.Amount });

                    var filter = new IndexFilterProcess(template) { FieldPosition = template.GetFieldIndex("LoanID"), RequestType = IndexRequestType.ExactMatch, TargetValue = loan };
                    var found = Unpack(template, client.ReadFiltered(table, filter.Write()));
                    Assert.Equal(payment.PaymentID, Assert.Single(found).PaymentID);
                    Assert.Equal(2, Unpack(template, client.ReadAll(table)).Count);

                    client.DeleteRecord(payment);
                    Assert.Null(client.ReadRecord(table, payment.PaymentID));
                    Assert.Null(file.Read(payment.PaymentID, "Payment"));
                    Assert.Empty(errors);

                    // A table the file does not hold: the server's error reply, reported to the client.
                    Assert.Null(client.ReadRecord(999, payment.PaymentID));
                    Assert.Equal(new[] { "There was a communication issue when reading a record." }, errors);
                }
                finally
                {
                    connection.Close();
                    server.Stop();
                    file.Close();
                }
            }
        }
    }
}
