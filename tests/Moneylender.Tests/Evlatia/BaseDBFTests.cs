using System;
using System.IO;
using System.Text;
using Xunit;

namespace Moneylender.Tests.Evlatia
{
    public class BaseDBFTests
    {
        [Fact]
        public void ReadsColumnsAndRowsOfADbfFile()
        {
            var fields = new[] { ("NAME", 'C', 10), ("AMOUNT", 'N', 8), ("DUE", 'D', 8), ("PAID", 'L', 1) };
            var rows = new[] { " Ann          12.5020240131T", "*Bob           3.0020240229F", " Cy                         " };
            var file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".dbf");
            using (var w = new BinaryWriter(File.Create(file)))
            {
                w.Write((byte)3);
                w.Write(new byte[] { 124, 1, 1 });
                w.Write(rows.Length);
                w.Write((short)(32 + 32 * fields.Length + 1));
                w.Write((short)rows[0].Length);
                w.Write(new byte[20]);
                foreach (var (name, type, length) in fields)
                {
                    var d = new byte[32];
                    Encoding.ASCII.GetBytes(name).CopyTo(d, 0);
                    d[11] = (byte)type;
                    d[16] = (byte)length;
                    w.Write(d);
                }
                w.Write((byte)13);
                foreach (var row in rows) w.Write(Encoding.ASCII.GetBytes(row));
            }

            var dbf = BaseDBF.Load(file);
            File.Delete(file);

            Assert.Equal("AMOUNT (8 - N)", dbf.Columns[1].ToString());
            Assert.Equal("Ann", dbf.GetValue(0, "NAME"));
            Assert.Equal(12.5, dbf.GetValue(0, "AMOUNT"));
            Assert.Equal(new DateTime(2024, 1, 31), dbf.GetValue(0, "DUE"));
            Assert.Equal(true, dbf.GetValue(0, "PAID"));
            Assert.Equal(new[] { 1 }, dbf.DeletedRecords);
            Assert.Null(dbf.GetValue(1, "NAME"));
            Assert.Equal(0.0, dbf.GetValue(2, "AMOUNT"));
            Assert.Equal(DateTime.MinValue, dbf.GetValue(2, "DUE"));
            Assert.Equal(false, dbf.GetValue(2, "PAID"));
        }
    }
}
