// Replacement of Lidgren's NetBuffer: a bit stream with its own write and read positions, so a
// buffer just written reads back from position 0. Values are written least significant bit first;
// a bool takes one bit, a string its UTF-8 byte count as a variable-length uint, then the bytes.
using System;
using System.Text;

namespace Lidgren.Network
{
    public class NetBuffer
    {
        private byte[] data = new byte[16];
        private int lengthBits;
        private int readPosition;

        /// <summary>The bytes written so far (the array may be longer than LengthBytes).</summary>
        public byte[] Data
        {
            get { return data; }
        }

        public int LengthBytes
        {
            get { return (lengthBits + 7) / 8; }
        }

        private void WriteBits(ulong value, int numberOfBits)
        {
            if (lengthBits + numberOfBits > data.Length * 8)
            {
                Array.Resize(ref data, Math.Max(data.Length * 2, (lengthBits + numberOfBits + 7) / 8));
            }
            // Writing only appends, so the bits ahead are still clear and only ones need setting.
            for (int i = 0; i < numberOfBits; i++, lengthBits++)
            {
                if (((value >> i) & 1) != 0)
                    data[lengthBits / 8] |= (byte)(1 << (lengthBits % 8));
            }
        }

        private ulong ReadBits(int numberOfBits)
        {
            if (readPosition + numberOfBits > lengthBits)
            {
                throw new InvalidOperationException("Trying to read past the buffer size");
            }
            ulong value = 0;
            for (int i = 0; i < numberOfBits; i++, readPosition++)
            {
                if ((data[readPosition / 8] & (1 << (readPosition % 8))) != 0)
                    value |= 1UL << i;
            }
            return value;
        }

        public void Write(bool value) { WriteBits(value ? 1UL : 0UL, 1); }
        public void Write(byte value) { WriteBits(value, 8); }
        public void Write(short value) { WriteBits((ushort)value, 16); }
        public void Write(ushort value) { WriteBits(value, 16); }
        public void Write(int value) { WriteBits((uint)value, 32); }
        public void Write(uint value) { WriteBits(value, 32); }
        public void Write(long value) { WriteBits((ulong)value, 64); }
        public void Write(float value) { WriteBits((uint)BitConverter.SingleToInt32Bits(value), 32); }

        /// <summary>
        /// A null string is written as an empty one, as Lidgren does.
        /// </summary>
        public void Write(string value)
        {
            byte[] bytes = Encoding.UTF8.GetBytes(value ?? string.Empty);
            uint length = (uint)bytes.Length;
            // Variable-length count: seven bits a byte, the high bit saying that more follow.
            while (length >= 0x80)
            {
                Write((byte)(length | 0x80));
                length >>= 7;
            }
            Write((byte)length);
            foreach (byte b in bytes)
            {
                Write(b);
            }
        }

        public bool ReadBoolean() { return ReadBits(1) != 0; }
        public byte ReadByte() { return (byte)ReadBits(8); }
        public short ReadInt16() { return (short)ReadBits(16); }
        public ushort ReadUInt16() { return (ushort)ReadBits(16); }
        public int ReadInt32() { return (int)ReadBits(32); }
        public uint ReadUInt32() { return (uint)ReadBits(32); }
        public long ReadInt64() { return (long)ReadBits(64); }
        public float ReadSingle() { return BitConverter.Int32BitsToSingle((int)ReadBits(32)); }

        public string ReadString()
        {
            int length = 0;
            for (int shift = 0; ; shift += 7)
            {
                byte b = ReadByte();
                length |= (b & 0x7F) << shift;
                if ((b & 0x80) == 0)
                    break;
            }
            byte[] bytes = new byte[length];
            for (int i = 0; i < length; i++)
            {
                bytes[i] = ReadByte();
            }
            return Encoding.UTF8.GetString(bytes);
        }
    }
}
