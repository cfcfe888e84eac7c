// Stand-in for the XSystem.IO library's EndianBitConverter: picks the byte order of EndianBinaryReader/Writer.
namespace XSystem.IO
{
    public sealed class EndianBitConverter
    {
        public static readonly EndianBitConverter Little = new EndianBitConverter(true);
        public static readonly EndianBitConverter Big = new EndianBitConverter(false);

        private readonly bool isLittleEndian;

        private EndianBitConverter(bool isLittleEndian)
        {
            this.isLittleEndian = isLittleEndian;
        }

        internal void CopyBytes(int value, byte[] buffer)
        {
            for (int i = 0; i < 4; i++)
            {
                int shift = this.isLittleEndian ? 8 * i : 8 * (3 - i);
                buffer[i] = (byte)(value >> shift);
            }
        }

        internal int ToInt32(byte[] buffer)
        {
            int value = 0;
            for (int i = 0; i < 4; i++)
            {
                int shift = this.isLittleEndian ? 8 * i : 8 * (3 - i);
                value |= buffer[i] << shift;
            }
            return value;
        }
    }
}
