using System;
using Xunit;

namespace Moneylender.Tests.Evlatia
{
    public class ByteBufferTests
    {
        [Fact]
        public void WrittenValuesReadBack()
        {
            var buffer = new ByteBuffer();
            buffer.Append(1234567);
            buffer.AppendUtf8WithLength(new string('é', 200));
            buffer.AppendDataWithLength(new byte[] { 9, 8, 7 });
            byte[] data = buffer.ToArray();

            int offset = 4;
            Assert.Equal(1234567, BitConverter.ToInt32(data, 0));
            Assert.Equal(new string('é', 200), ByteBuffer.ReadUtf8WithLength(data, ref offset));
            Assert.Equal(new byte[] { 9, 8, 7 }, ByteBuffer.ReadDataWithLength(data, ref offset));
            Assert.Equal(data.Length, offset);
        }
    }
}
