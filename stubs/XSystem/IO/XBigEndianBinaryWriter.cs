// Stand-in for the XSystem.IO library's XBigEndianBinaryWriter: an EndianBinaryWriter fixed to big-endian order.
using System.IO;

namespace XSystem.IO
{
    public class XBigEndianBinaryWriter : EndianBinaryWriter
    {
        public XBigEndianBinaryWriter(Stream stream)
            : base(EndianBitConverter.Big, stream)
        {
        }
    }
}
