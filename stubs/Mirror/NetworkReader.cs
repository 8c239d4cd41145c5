// Stand-in for Mirror's NetworkReader: reads little-endian values from a byte segment.
using System;
using System.Buffers.Binary;

namespace Mirror
{
    public class NetworkReader
    {
        private ArraySegment<byte> _buffer;

        public NetworkReader(byte[] bytes) : this(new ArraySegment<byte>(bytes))
        {
        }

        public NetworkReader(ArraySegment<byte> segment)
        {
            _buffer = segment;
        }

        public int Position { get; set; }

        public int Remaining => _buffer.Count - Position;

        public byte ReadByte() => ReadBytesSegment(1)[0];

        public ushort ReadUShort() => BinaryPrimitives.ReadUInt16LittleEndian(ReadBytesSegment(2));

        public int ReadInt() => BinaryPrimitives.ReadInt32LittleEndian(ReadBytesSegment(4));

        public double ReadDouble() => BinaryPrimitives.ReadDoubleLittleEndian(ReadBytesSegment(8));

        /// <summary>The next count bytes, without copying.</summary>
        public ArraySegment<byte> ReadBytesSegment(int count)
        {
            if (count < 0 || count > Remaining)
                throw new System.IO.EndOfStreamException($"NetworkReader: {count} bytes wanted, {Remaining} left.");

            ArraySegment<byte> result = _buffer.Slice(Position, count);
            Position += count;
            return result;
        }
    }
}
