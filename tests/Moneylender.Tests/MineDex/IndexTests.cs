using System;
using System.Linq;
using MineDex;
using Xunit;

namespace Moneylender.Tests.MineDex
{
    public class IndexTests
    {
        [Fact]
        public void RapidIndexComparisonsReturnExactlyTheRowsAsked()
        {
            var index = new RapidIndex<int, int>();
            var keys = Enumerable.Range(0, 200).Select(i => i / 4).ToArray();   // each key four times, over several bins
            index.AddBulk(keys, Enumerable.Range(0, 200).ToArray());
            Func<int[], int[]> sorted = a => a.OrderBy(v => v).ToArray();

            Assert.Equal(Enumerable.Range(0, 12).ToArray(), sorted(index.GetValuesLessThan(3)));
            Assert.Equal(Enumerable.Range(0, 16).ToArray(), sorted(index.GetValuesLessThanEqualTo(3)));
            Assert.Equal(Enumerable.Range(16, 184).ToArray(), sorted(index.GetValuesGreaterThan(3)));
            Assert.Equal(Enumerable.Range(12, 188).ToArray(), sorted(index.GetValuesGreaterThanEqualTo(3)));
            Assert.Equal(new[] { 12, 13, 14, 15 }, sorted(index.GetValuesBetween(3)));
            Assert.Equal(new[] { 196, 197, 198, 199 }, sorted(index.GetValuesGreaterThan(48)));
            Assert.Empty(index.GetValuesGreaterThan(49));
            Assert.Empty(index.GetValuesGreaterThanEqualTo(50));
            Assert.Equal(200, index.GetValuesGreaterThanEqualTo(-1).Length);
        }

        [Theory]
        [InlineData(IndexTypes.SortedMemoryIndex)]
        [InlineData(IndexTypes.SortedFileIndex)]
        public void FieldIndexAnswersComparisonsBeforeAndAfterReopening(IndexTypes kind)
        {
            using (var t = new MineDexTestFile())
            {
                var table = new DataTable("Reading");
                table.AddField("ID", FieldTypes.Key, IndexTypes.None);
                table.AddField("Value", FieldTypes.Int32, kind);
                var file = t.Create("pw");
                file.AddTemplate(table);
                Assert.Empty(file.Indexes["Reading"].Find(IndexRequestType.LessThanOrEqual, 5, "Value"));
                var ids = new[] { 10, 20, 20, 30 }.ToDictionary(v => Guid.NewGuid(), v => v);
                foreach (var pair in ids)
                {
                    var record = new DynamicRecord(table);
                    record["ID"] = pair.Key;
                    record["Value"] = pair.Value;
                    file.Write(record);
                }

                for (int pass = 0; pass < 2; pass++)
                {
                    var index = file.Indexes["Reading"];
                    Func<IndexRequestType, int, int[]> values = (type, v) => index.Find(type, v, "Value").Select(id => ids[id]).OrderBy(x => x).ToArray();
                    Assert.Equal(new[] { 10 }, values(IndexRequestType.LessThan, 20));
                    Assert.Equal(new[] { 10, 20, 20 }, values(IndexRequestType.LessThanOrEqual, 20));
                    Assert.Equal(new[] { 30 }, values(IndexRequestType.GreaterThan, 20));
                    Assert.Equal(new[] { 20, 20, 30 }, values(IndexRequestType.GreaterThanOrEqual, 20));
                    Assert.Equal(new[] { 20, 20 }, values(IndexRequestType.ExactMatch, 20));
                    Assert.Equal(new[] { 10, 20, 20, 30 }, values(IndexRequestType.LessThan, 31));
                    Assert.Empty(values(IndexRequestType.GreaterThan, 30));
                    file.Close();
                    file = (NyxDataFile)t.Open("pw");
                }
                file.Close();
            }
        }

        [Fact]
        public void RapidListAndRapidDictionaryStaySortedAndFindTheirEntries()
        {
            var list = new RapidList<int>();
            var dictionary = new RapidDictionary<Guid, long>(-1L);
            var ids = Enumerable.Range(0, 100).Select(i => Guid.NewGuid()).ToArray();
            for (int i = 99; i >= 0; i--)
            {
                list.Insert(i * 2);
                dictionary.Set(ids[i], i);
            }
            list.Insert(10);
            Assert.True(list.Remove(10));
            Assert.False(list.Contains(10));
            Assert.Equal(Enumerable.Range(0, 100).Select(i => i * 2).Where(v => v != 10), list.ToArray());
            Assert.Equal(99, list.Count());

            dictionary.RemoveByKey(ids[5]);
            Assert.Equal(-1L, dictionary.Get(ids[5]));
            Assert.Equal(42L, dictionary.Get(ids[42]));
            Assert.Equal(99, dictionary.Count());
            Assert.Equal(dictionary.ListOfKeys().OrderBy(g => g), dictionary.ListOfKeys());
        }
    }
}
