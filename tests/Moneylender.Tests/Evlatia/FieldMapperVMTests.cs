using Evlatia.FieldMapping;
using Xunit;

namespace Moneylender.Tests.Evlatia
{
    public class FieldMapperVMTests
    {
        [Fact]
        public void MapsSourcesToTargetsAndBack()
        {
            var vm = new FieldMapperVM();
            vm.SourceFields.Add("FIRST");
            vm.TargetFields.Add("FirstName");
            vm.TargetFields.Add("LastName");
            int mapped = 0;
            vm.Mapped += (s, e) => mapped++;

            vm.SelectedSource = "FIRST";
            vm.SelectedTarget = "LastName";

            var map = Assert.Single(vm.MappedFields);
            Assert.Equal("FIRST", map.SourceField);
            Assert.Equal("LastName", map.TargetField);
            Assert.Equal(new object[] { "FirstName" }, vm.TargetFields);
            Assert.Null(vm.SelectedTarget);
            Assert.Equal(1, mapped);

            vm.SelectedMap = map;

            Assert.Empty(vm.MappedFields);
            Assert.Equal(new object[] { "FirstName", "LastName" }, vm.TargetFields);
            Assert.Equal(2, mapped);
        }
    }
}
