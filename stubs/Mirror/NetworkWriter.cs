// Stand-in for Mirror's NetworkWriter: writes little-endian values (what NetworkReader reads back).
using System;
using System.Buffers.Binary;
using System.IO;

namespace Mirror
{
    public class NetworkWriter
    {
        private readonly MemoryStream _stream = new MemoryStream();

        public int Position => (int)_stream.Position;

        public void Reset() => _stream.SetLength(0);

        public void WriteByte(byte value) => _stream.WriteByte(value);

        public void WriteUShort(ushort value)
        {
            Span<byte> bytes = stackalloc byte[2];
            BinaryPrimitives.WriteUInt16LittleEndian(bytes, value);
            _stream.Write(bytes);
        }

        public void WriteInt(int value)
        {
            Span<byte> bytes = stackalloc byte[4];
            BinaryPrimitives.WriteInt32LittleEndian(bytes, value);
            _stream.Write(bytes);
        }

        public void WriteDouble(double value)
        {
            Span<byte> bytes = stackalloc byte[8];
            BinaryPrimitives.WriteDoubleLittleEndian(bytes, value);
            _stream.Write(bytes);
        }

        public void WriteBytes(byte[] buffer, int offset, int count) => _stream.Write(buffer, offset, count);

        public ArraySegment<byte> ToArraySegment() => new ArraySegment<byte>(_stream.GetBuffer(), 0, (int)_stream.Length);

        public byte[] ToArray() => _stream.ToArray();
    }
}
