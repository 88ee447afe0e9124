using System;
using System.Collections.Generic;
using System.Linq;
using MineDex;
using MineDex.Connectors;
using Xunit;

namespace Moneylender.Tests.MineDex
{
    public class DataConnectorTests
    {
        [Fact]
        public void ObjectsWrittenAreFoundByIndexedPredicatesAfterReopening()
        {
            using (var t = new MineDexTestFile())
            {
                var loan = Guid.NewGuid();
                var file = t.Create("secret");
                file.EnsureTemplates(new List<DataTable> { new DataTable(typeof(Payment)) });
                IDataConnector store = new DataConnector(file);
                for (int i = 1; i <= 30; i++)
                    store.Write(new Payment { LoanID = i % 3 == 0 ? loan : Guid.NewGuid(), Number = i, Memo = "p" + i, Amount = i * 1.5 });
                file.Close();

                file = (NyxDataFile)t.Open("secret");
                store = new DataConnector(file);
                Assert.Equal(30, store.Count<Payment>());
                Assert.Equal(10, store.Matches<Payment>(p => p.LoanID == loan).Length);
                Assert.Equal(new[] { 28, 29, 30 }, store.Matches<Payment>(p => p.Number > 27).Select(p => p.Number).OrderBy(n => n));
                Assert.Equal(new[] { 1, 2 }, store.Matches<Payment>(p => 3 > p.Number).Select(p => p.Number).OrderBy(n => n));
                var first = store.FirstOrDefault<Payment>(p => p.Number == 7);
                Assert.Equal("p7", first.Memo);
                Assert.Equal(first.Amount, store.Read<Payment>(first.PaymentID).Amount);
                store.Delete(first);
                Assert.Null(store.Read<Payment>(first.PaymentID));
                Assert.Empty(store.Matches<Payment>(p => p.Number == 7));
                file.Close();
            }
        }
    

        [Fact]
        public void AnIndexThatCannotAnswerLeavesMatchesToAFullRead()
        {
            using (var t = new MineDexTestFile())
            {
                var file = t.Create("pw");
                file.EnsureTemplates(new List<DataTable> { new DataTable(typeof(Payment)) });
                var store = new DataConnector(file);
                for (int i = 1; i <= 5; i++)
                    store.Write(new Payment { Number = i });

                // A long constant cannot be put into the Int32 index, so the index lookup fails.
                Assert.Equal(new[] { 4, 5 }, store.Matches<Payment>(p => p.Number > 3L).Select(p => p.Number).OrderBy(n => n));
                // A call on the record's own field has no value before a record is read.
                Assert.Equal(5, store.Matches<Payment>(p => p.Number == Math.Abs(p.Number)).Length);
                file.Close();
            }
        }

        [Fact]
        public void BinaryPayloadsAreStoredInChunksReadBackAndDeleted()
        {
            using (var t = new MineDexTestFile())
            {
                var file = t.Create("pw");
                var store = new DataConnector(file);
                var owner = Guid.NewGuid();
                var data = Enumerable.Range(0, 4500).Select(i => (byte)(i * 7)).ToArray();
                store.WriteBinary(owner, "scan", data);
                Assert.Equal(3, store.Count<BinaryChunk>());
                Assert.Equal(data, store.ReadBinary(owner, "scan"));

                store.WriteBinary(owner, "scan", data.Take(10).ToArray());
                Assert.Equal(data.Take(10).ToArray(), store.ReadBinary(owner, "scan"));
                store.DeleteBinary(owner, "scan");
                Assert.Null(store.ReadBinary(owner, "scan"));
                Assert.Equal(0, store.Count<BinaryChunk>());
                file.Close();
            }
        }
    }
}
