using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using MineDex;
using Xunit;

namespace Moneylender.Tests.MineDex
{
    public class DataFileTests
    {
        static DataTable Readings(IndexTypes valueIndex = IndexTypes.None)
        {
            var table = new DataTable("Reading");
            table.AddField("ID", FieldTypes.Key, IndexTypes.None);
            table.AddField("Value", FieldTypes.Int32, valueIndex);
            table.AddField("Note", FieldTypes.Text, IndexTypes.None, 30);
            return table;
        }

        static DynamicRecord Reading(DataTable table, int value, string note)
        {
            var record = new DynamicRecord(table);
            record["Value"] = value;
            record["Note"] = note;
            return record;
        }

        [Fact]
        public void CurrentFormatFileOpensOnlyWithItsPassword()
        {
            using (var t = new MineDexTestFile())
            {
                var file = t.Create("right");
                file.AddTemplate(Readings());
                file.Write(Reading(file.Templates["Reading"], 5, "five"));
                file.Close();

                Assert.Equal("WTEF", Encoding.ASCII.GetString(File.ReadAllBytes(t.PathOf("data.mlp3")), 0, 4));
                var reopened = DBFile.AbstractFromFile(t.Config());
                Assert.IsType<NyxDataFile>(reopened);
                Assert.False(reopened.TryPassword("wrong"));
                Assert.True(reopened.TryPassword("right"));
                reopened.Open();
                Assert.True(reopened.WasOpened);
                Assert.Equal("five", reopened.ReadAll("Reading").Single()["Note"]);
                reopened.Close();
            }
        }

        [Fact]
        public void OldFormatFileIsReadByEncryptedDataFileAndARefusedPasswordLeavesItIntact()
        {
            using (var t = new MineDexTestFile())
            {
                var old = new EncryptedDataFile(t.Config());
                Assert.True(old.TryPassword("right"));
                old.AddTemplate(Readings());
                old.Write(Reading(old.Templates["Reading"], 7, "seven"));
                old.Close();

                var refused = DBFile.AbstractFromFile(t.Config());
                Assert.IsType<EncryptedDataFile>(refused);
                Assert.False(refused.IsLatest);
                Assert.False(refused.TryPassword("wrong"));
                refused.Close();

                var file = DBFile.AbstractFromFile(t.Config());
                Assert.True(file.TryPassword("right"));
                file.Open();
                Assert.Equal(7, file.ReadAll("Reading").Single()["Value"]);
                file.Close();
            }
        }

        [Fact]
        public void ChangedLayoutMovesAsideAndItsRecordsMigrate()
        {
            using (var t = new MineDexTestFile())
            {
                var file = t.Create("pw");
                file.EnsureTemplates(new List<DataTable> { Readings() });
                for (int i = 1; i <= 3; i++)
                    file.Write(Reading(file.Templates["Reading"], i, "n" + i));
                var before = file.ReadAll("Reading").ToDictionary(r => (Guid)r["ID"], r => (int)r["Value"]);

                var changed = Readings(IndexTypes.SortedMemoryIndex);
                changed.AddField("Taken", FieldTypes.DateTime, IndexTypes.None);
                var seen = new HashSet<string>();
                file.config.UpdateReindex = (done, total, message) => seen.UnionWith(file.Templates.Keys);
                file.EnsureTemplates(new List<DataTable> { changed });
                file.Close();
                Assert.Contains("Reading_SYS_CHANGE", seen);

                file = (NyxDataFile)t.Open("pw");
                Assert.Equal(new[] { "Reading" }, file.Templates.Keys.ToArray());
                Assert.Equal(4, file.Templates["Reading"].FieldCount);
                var after = file.ReadAll("Reading");
                Assert.Equal(before, after.ToDictionary(r => (Guid)r["ID"], r => (int)r["Value"]));
                Assert.All(after, r => Assert.Equal(DateTime.MinValue, r["Taken"]));
                Assert.Single(file.Indexes["Reading"].Find(IndexRequestType.ExactMatch, 2, "Value"));
                file.Close();
            }
        }

        [Fact]
        public void RecordsAreStoredEncryptedAndSurviveReopening()
        {
            using (var t = new MineDexTestFile())
            {
                var file = t.Create("pw");
                file.AddTemplate(Readings());
                IRecordAccess records = file;
                var table = records.Templates["Reading"];
                for (int i = 1; i <= 4; i++)
                    records.Write(Reading(table, i, "plain-note-" + i));
                var ids = records.ReadAll("Reading").Select(r => (Guid)r["ID"]).ToArray();
                Assert.Equal(4, ids.Distinct().Count(id => id != Guid.Empty));
                var second = records.Read(ids[1], "Reading");
                second["Note"] = "changed";
                records.Write(second);
                records.Delete(records.Read(ids[0], "Reading"));
                file.Close();

                Assert.DoesNotContain("plain-note", Encoding.ASCII.GetString(File.ReadAllBytes(t.PathOf("data.mlp3"))));
                records = t.Open("pw");
                Assert.Equal(3, records.Count("Reading"));
                Assert.Null(records.Read(ids[0], "Reading"));
                Assert.Equal("changed", records.Read(ids[1], "Reading")["Note"]);
                Assert.Equal(2, records.Read(new[] { ids[2], ids[3] }, "Reading").Count);
                ((DBFile)records).Close();
            }
        }
    }
}
