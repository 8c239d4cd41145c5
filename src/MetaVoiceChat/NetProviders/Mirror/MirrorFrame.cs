/*
 * Holds one received voice frame and reads it from a Mirror NetworkReader. The fields are read in
 * a fixed order: an int index, a double timestamp, one byte of latency, a ushort length, and then
 * that many payload bytes, so the sending side must write them in the same order.
 */
using System;
using Mirror;
using UnityEngine;

namespace MetaVoiceChat.NetProviders.Mirror
{
    public readonly struct MirrorFrame
    {
        public readonly int    index;
        public readonly double timestamp;
        public readonly float additionalLatency;
        /// <summary>
        /// This is ArraySegment&lt;byte&gt;.Empty when the frame carried no payload.
        /// </summary>
        public readonly ArraySegment<byte> data;

        public MirrorFrame(int index, double timestamp, float additionalLatency, ArraySegment<byte> data)
        {
            this.index             = index;
            this.timestamp         = timestamp;
            this.additionalLatency = additionalLatency;
            this.data              = data;
        }

        public MirrorFrame(int index, double timestamp, float additionalLatency)
        {
            this.index             = index;
            this.timestamp         = timestamp;
            this.additionalLatency = additionalLatency;
            this.data              = ArraySegment<byte>.Empty;
        }
    }

    public static class MirrorFrameReaderWriter
    {
        const float MaxAdditionalLatency = 0.2f;

        public static MirrorFrame ReadMirrorFrame(this NetworkReader reader)
        {
            var index          = reader.ReadInt();
            var timestamp      = reader.ReadDouble();
            // A byte maps linearly onto 0 to 0.2 seconds, so 255 gives 0.2 and 128 gives about
            // 0.1004.
            var additionalLatency = reader.ReadByte() / (float)byte.MaxValue * MaxAdditionalLatency;
            // The ushort length caps the payload at 65535 bytes.
            var dataLength     = reader.ReadUShort();

            if (dataLength != 0)
            {
                var data = reader.ReadBytesSegment(dataLength);
                return new MirrorFrame(index, timestamp, additionalLatency, data);
            }
            else
            {
                return new MirrorFrame(index, timestamp, additionalLatency);
            }
        }
    }
}
