// Stand-in for the XSystem.IO library's EndianBinaryWriter: writes ints in the converter's byte order,
// bools as one byte, strings as an Int32 UTF-8 byte count followed by the bytes. Unbuffered.
using System.IO;
using System.Text;

namespace XSystem.IO
{
    public class EndianBinaryWriter
    {
        private readonly EndianBitConverter bitConverter;
        private readonly Stream stream;
        private readonly byte[] buffer = new byte[4];

        public EndianBinaryWriter(EndianBitConverter bitConverter, Stream stream)
        {
            this.bitConverter = bitConverter;
            this.stream = stream;
        }

        public void Write(int value)
        {
            this.bitConverter.CopyBytes(value, this.buffer);
            this.stream.Write(this.buffer, 0, 4);
        }

        public void Write(bool value)
        {
            this.stream.WriteByte(value ? (byte)1 : (byte)0);
        }

        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value);
            this.Write(bytes.Length);
            this.Write(bytes);
        }

        public void Write(byte[] value)
        {
            this.stream.Write(value, 0, value.Length);
        }
    }
}
