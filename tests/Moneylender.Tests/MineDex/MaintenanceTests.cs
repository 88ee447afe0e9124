using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MineDex;
using MineDex.Connectors;
using Xunit;

namespace Moneylender.Tests.MineDex
{
    public class MaintenanceTests
    {
        static NyxDataFile WithPayments(MineDexTestFile t, string password, int count)
        {
            var file = t.Create(password);
            file.EnsureTemplates(new List<DataTable> { new DataTable(typeof(Payment)) });
            var store = new DataConnector(file);
            for (int i = 1; i <= count; i++)
                store.Write(new Payment { LoanID = Guid.NewGuid(), Number = i, Memo = "memo " + i, Amount = i });
            return file;
        }

        [Fact]
        public void CompactionPacksLiveRowsAndAHotCopyOpens()
        {
            using (var t = new MineDexTestFile())
            {
                var file = WithPayments(t, "pw", 10);
                var store = new DataConnector(file);
                foreach (var p in store.Matches<Payment>(p => p.Number <= 5)) store.Delete(p);
                long before = new FileInfo(t.PathOf("data.mlp3")).Length;

                file.CompressFile();
                store.Write(new Payment { Number = 11, Memo = "after" });
                Assert.True(file.copyFile("copy.mlp3"));
                file.Close();

                Assert.True(new FileInfo(t.PathOf("data.mlp3")).Length < before);
                Assert.False(File.Exists(t.PathOf("data_backup.mlp3")));
                foreach (var name in new[] { "data.mlp3", "copy.mlp3" })
                {
                    var reopened = t.Open("pw", name);
                    var numbers = new DataConnector(reopened).Read<Payment>().Select(p => p.Number).OrderBy(n => n);
                    Assert.Equal(new[] { 6, 7, 8, 9, 10, 11 }, numbers);
                    reopened.Close();
                }
            }
        }

        [Fact]
        public void HeaderDataAndUserSlotsAreKept()
        {
            using (var t = new MineDexTestFile())
            {
                var file = WithPayments(t, "first", 1);
                file.HeaderData = Encoding.UTF8.GetBytes("portfolio settings");
                var second = Guid.NewGuid();
                file.AddPasswordStorageData(1, second, "second");
                file.SavePasswordStorageData();
                file.Close();

                file = (NyxDataFile)t.Open("second");
                Assert.Equal(second, file.UserID);
                Assert.Equal("portfolio settings", Encoding.UTF8.GetString(file.HeaderData));
                file.HidePasswordStorageData(1);
                file.SavePasswordStorageData();
                file.Close();

                Assert.Null(t.Open("second"));
                t.Open("first").Close();
            }
        }

        [Fact]
        public void ReIndexRekeysIntoANewFileAndExportWritesOneCsvPerTable()
        {
            using (var t = new MineDexTestFile())
            {
                var file = WithPayments(t, "old", 3);
                file.HeaderData = new byte[] { 1, 2, 3 };
                var user = Guid.NewGuid();
                var config = DBFile.ReIndex(file, "new", user);

                Assert.Equal(t.PathOf("data.mlp3"), config.FilePath);
                Assert.Null(t.Open("old"));
                var rekeyed = t.Open("new");
                Assert.Equal(user, rekeyed.UserID);
                Assert.Equal(new byte[] { 1, 2, 3 }, rekeyed.HeaderData);
                Assert.Equal(3, rekeyed.Count("Payment"));

                var export = Directory.CreateDirectory(t.PathOf("export")).FullName;
                rekeyed.ExportOptimized(export);
                rekeyed.Close();
                var lines = File.ReadAllLines(Path.Combine(export, "Payment.csv"));
                Assert.Equal("\"PaymentID\",\"LoanID\",\"Number\",\"Memo\",\"Amount\"", lines[0]);
                Assert.Equal(new[] { "\"memo 1\"", "\"memo 2\"", "\"memo 3\"" }, lines.Skip(1).Select(l => l.Split(',')[3]).OrderBy(m => m));
            }
        }

        /// <summary>
        /// Header data larger than the header area is refused, and the records after it stay.
        /// </summary>
        [Fact]
        public void HeaderDataLargerThanItsAreaIsRefused()
        {
            using (var t = new MineDexTestFile())
            {
                var file = WithPayments(t, "pw", 3);
                Assert.Throws<ArgumentException>(() => file.HeaderData = new byte[200000]);
                Assert.Equal(new[] { 1, 2, 3 }, new DataConnector(file).Read<Payment>().Select(p => p.Number).OrderBy(n => n));
                file.Close();
            }
        }
    }
}
