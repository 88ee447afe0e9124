using System;
using System.Text;

namespace MineDex
{
    public class WTEF_Header
    {
        public string FileTag { get; set; }
        public int FileVersion { get; set; }
        public int HeaderSizeByte { get; set; }
        public string AppTag { get; set; }
        public int AppFileVersion { get; set; }

        /// <summary>
        /// Builds the 16-byte common header; tags longer than 4 bytes are cut off and shorter ones
        /// are padded with zeros.
        /// </summary>
        public byte[] CBArray()
        {
            byte[] props = new byte[16];
            // Common Header
            // 0 - 3  Head - "WTEF"
            // 4 - 4 Common Header interface version - 1
            // 5 - 5 Header Size Byte
            // 6 - 7 unused - 0
            byte[] keepByte = Encoding.ASCII.GetBytes(FileTag);
            Array.Copy(keepByte, 0, props, 0, Math.Min(keepByte.Length, 4));
            // Version and header size are stored as single bytes, so values above 255 wrap around.
            props[4] = (byte)FileVersion;
            props[5] = (byte)HeaderSizeByte;
            props[6] = 0;
            props[7] = 0;

            // Specific Header
            // 8 - 11 Specific Head - App Descriptor
            // 12 - 15 Specific Head - App Version - programs keep their own version
            //                      that incriments on every build.  Keep it in an int
            keepByte = Encoding.ASCII.GetBytes(AppTag);
            Array.Copy(keepByte, 0, props, 8, Math.Min(keepByte.Length, 4));
            // BitConverter uses machine byte order, so Parse must run on a machine with the same
            // endianness to read this back.
            keepByte = BitConverter.GetBytes(AppFileVersion);
            Array.Copy(keepByte, 0, props, 12, Math.Min(keepByte.Length, 4)); 
            return props;
        }

        public void Parse(byte[] Data)
        {
            // Short input leaves every property unchanged (FileTag stays null), so a tag check
            // afterwards fails.
            if (Data.Length < 16)
            {
                return;
            }
            FileTag = Encoding.ASCII.GetString(Data, 0, 4);
            FileVersion = Data[4];
            HeaderSizeByte = Data[5];
            AppTag = Encoding.ASCII.GetString(Data, 8, 4);
            AppFileVersion = BitConverter.ToInt32(Data, 12);
        }
    }
}
