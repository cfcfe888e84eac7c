// Stand-in for the XSystem.IO library's EndianBinaryReader: reads what EndianBinaryWriter writes.
using System.IO;
using System.Text;

namespace XSystem.IO
{
    public class EndianBinaryReader
    {
        private readonly EndianBitConverter bitConverter;
        private readonly Stream stream;

        public EndianBinaryReader(EndianBitConverter bitConverter, Stream stream)
        {
            this.bitConverter = bitConverter;
            this.stream = stream;
        }

        public int ReadInt32()
        {
            return this.bitConverter.ToInt32(this.ReadBytes(4));
        }

        public bool ReadBoolean()
        {
            return this.ReadBytes(1)[0] != 0;
        }

        public string ReadString()
        {
            return Encoding.UTF8.GetString(this.ReadBytes(this.ReadInt32()));
        }

        /// <summary>
        /// Reads exactly count bytes; throws EndOfStreamException when the stream ends first.
        /// </summary>
        public byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            int offset = 0;
            while (offset < count)
            {
                int read = this.stream.Read(bytes, offset, count - offset);
                if (read <= 0)
                {
                    throw new EndOfStreamException();
                }
                offset += read;
            }
            return bytes;
        }
    }
}
