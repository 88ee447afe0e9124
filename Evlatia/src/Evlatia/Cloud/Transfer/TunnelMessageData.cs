using System;
using System.Text;

namespace Evlatia.Cloud.Transfer
{
    /// <summary>
    /// A message of a cloud task: a tunnel code byte, then its values, each as an Int32 length
    /// and that many bytes (text as UTF-8).
    /// </summary>
    public class TunnelMessageData
    {
        private byte tunnelCode;
        private readonly ByteBuffer values = new ByteBuffer();

        public void SetTunnelCode(byte code)
        {
            tunnelCode = code;
        }

        public void AppendByteArray(byte[] data)
        {
            values.AppendDataWithLength(data ?? new byte[0]);
        }

        public void AppendString(string text)
        {
            AppendByteArray(Encoding.UTF8.GetBytes(text ?? ""));
        }

        public byte[] GetTunnelData()
        {
            var message = new ByteBuffer();
            message.Append(tunnelCode);
            message.Append(values.ToArray());
            return message.ToArray();
        }

        public static byte[] UnpackByteArray(byte[] data, ref int index)
        {
            return ByteBuffer.ReadDataWithLength(data, ref index);
        }

        public static string UnpackString(byte[] data, ref int index)
        {
            return Encoding.UTF8.GetString(UnpackByteArray(data, ref index));
        }
    }
}
