using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Evlatia;
using Xunit;

namespace Moneylender.Tests.Evlatia
{
    public class ArraysTests
    {
        [Fact]
        public void ParsesNestedJsonWithEscapes()
        {
            var obj = Arrays.ParseJSNObj("reply: {\"name\": \"a \\\"b\\\" c\", \"n\": 12, \"list\": [1, {\"k\": \"v\"}], \"path\": \"c:\\\\new\"}");

            Assert.Equal("a \"b\" c", obj["name"]);
            Assert.Equal("12", obj["n"]);
            var list = (List<object>)obj["list"];
            Assert.Equal("1", list[0]);
            Assert.Equal("v", ((Dictionary<string, object>)list[1])["k"]);
            Assert.Equal("c:\\new", obj["path"]);
        }

        [Fact]
        public void BinarySearchFindsOnlyWithinSortedRange()
        {
            var ids = new[] { Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid(), Guid.NewGuid() };
            Array.Sort(ids, 0, 3);

            Assert.Equal(2, Arrays.BinarySearch(ids, ids[2], 3));
            Assert.Equal(-1, Arrays.BinarySearch(ids, ids[3], 3));
            // An empty range once looped for ever when the first slot sorted below the needle.
            var search = Task.Run(() => Arrays.BinarySearch(new[] { Guid.Empty }, ids[0], 0));
            Assert.True(search.Wait(60000));
            Assert.Equal(-1, search.Result);
        }
    }
}
