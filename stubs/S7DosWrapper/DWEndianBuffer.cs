// Stand-in for the driver wrapper assembly: the endian buffers. A growable byte buffer with a
// position; DWEndianBuffer keeps values in host byte order, DWSwapEndianBuffer in the swapped
// order. Strings: "Zero" forms end with a zero character, "Len" forms take a fixed number of
// characters (padded with zeros), in 8-bit (Latin-1) or 16-bit characters.
using System;
using System.Text;

namespace Siemens.Automation.OnlineAccess.ConvertEndian
{
    public class DWEndianBuffer
    {
        private const int DEF_CAPACITY = 256;
        private byte[] m_Data;
        private int m_Size;
        private int m_Pos;
        private readonly int m_ExpandSize;

        public DWEndianBuffer() : this(DEF_CAPACITY, DEF_CAPACITY)
        {
        }

        public DWEndianBuffer(int capacity, int expandSize)
        {
            m_Data = new byte[Math.Max(capacity, 0)];
            m_ExpandSize = Math.Max(expandSize, 1);
        }

        /// <summary>
        /// true when multi-byte values are kept in the order opposite to the host's.
        /// </summary>
        protected virtual bool Swap
        {
            get { return false; }
        }

        public int Pos
        {
            get { return m_Pos; }
            set { m_Pos = value; }
        }

        /// <summary>
        /// Number of bytes written or set.
        /// </summary>
        public int Size
        {
            get { return m_Size; }
        }

        public byte[] GetBuffer()
        {
            byte[] result = new byte[m_Size];
            Array.Copy(m_Data, result, m_Size);
            return result;
        }

        public void SetBuffer(byte[] buffer)
        {
            m_Data = (byte[]) buffer.Clone();
            m_Size = buffer.Length;
        }

        private void Put(byte[] bytes, bool ordered)
        {
            if (ordered && Swap)
            {
                Array.Reverse(bytes);
            }
            if (m_Pos + bytes.Length > m_Data.Length)
            {
                int grow = Math.Max(m_ExpandSize, m_Pos + bytes.Length - m_Data.Length);
                Array.Resize(ref m_Data, m_Data.Length + grow);
            }
            Array.Copy(bytes, 0, m_Data, m_Pos, bytes.Length);
            m_Pos += bytes.Length;
            m_Size = Math.Max(m_Size, m_Pos);
        }

        private byte[] Take(int count, bool ordered)
        {
            if (m_Pos < 0 || m_Pos + count > m_Size)
            {
                throw new InvalidOperationException("read past the end of the buffer");
            }
            byte[] bytes = new byte[count];
            Array.Copy(m_Data, m_Pos, bytes, 0, count);
            m_Pos += count;
            if (ordered && Swap)
            {
                Array.Reverse(bytes);
            }
            return bytes;
        }

        public byte ReadUInt8() { return Take(1, false)[0]; }
        public ushort ReadUInt16() { return BitConverter.ToUInt16(Take(2, true), 0); }
        public uint ReadUInt32() { return BitConverter.ToUInt32(Take(4, true), 0); }
        public ulong ReadUInt64() { return BitConverter.ToUInt64(Take(8, true), 0); }
        public sbyte ReadInt8() { return (sbyte) ReadUInt8(); }
        public short ReadInt16() { return (short) ReadUInt16(); }
        public int ReadInt32() { return (int) ReadUInt32(); }
        public long ReadInt64() { return (long) ReadUInt64(); }
        public void WriteUInt8(byte value) { Put(new byte[] { value }, false); }
        public void WriteUInt16(ushort value) { Put(BitConverter.GetBytes(value), true); }
        public void WriteUInt32(uint value) { Put(BitConverter.GetBytes(value), true); }
        public void WriteUInt64(ulong value) { Put(BitConverter.GetBytes(value), true); }
        public void WriteInt8(sbyte value) { WriteUInt8((byte) value); }
        public void WriteInt16(short value) { WriteUInt16((ushort) value); }
        public void WriteInt32(int value) { WriteUInt32((uint) value); }
        public void WriteInt64(long value) { WriteUInt64((ulong) value); }
        public float ReadFloat32() { return BitConverter.Int32BitsToSingle(ReadInt32()); }
        public double ReadDouble64() { return BitConverter.Int64BitsToDouble(ReadInt64()); }
        public void WriteFloat32(float value) { WriteInt32(BitConverter.SingleToInt32Bits(value)); }
        public void WriteDouble64(double value) { WriteInt64(BitConverter.DoubleToInt64Bits(value)); }
        public char ReadChar8() { return (char) ReadUInt8(); }
        public char ReadChar16() { return (char) ReadUInt16(); }
        public void WriteChar8(char value) { WriteUInt8((byte) value); }
        public void WriteChar16(char value) { WriteUInt16(value); }

        public string ReadStringZero8()
        {
            StringBuilder text = new StringBuilder();
            for (char c = ReadChar8(); c != '\0'; c = ReadChar8())
            {
                text.Append(c);
            }
            return text.ToString();
        }

        public string ReadStringZero16()
        {
            StringBuilder text = new StringBuilder();
            for (char c = ReadChar16(); c != '\0'; c = ReadChar16())
            {
                text.Append(c);
            }
            return text.ToString();
        }

        public string ReadStringLen8(int len)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < len; i++)
            {
                text.Append(ReadChar8());
            }
            return text.ToString().TrimEnd('\0');
        }

        public string ReadStringLen16(int len)
        {
            StringBuilder text = new StringBuilder();
            for (int i = 0; i < len; i++)
            {
                text.Append(ReadChar16());
            }
            return text.ToString().TrimEnd('\0');
        }

        public void WriteStringZero8(string value)
        {
            WriteStringLen8(value, value.Length);
            WriteChar8('\0');
        }

        public void WriteStringZero16(string value)
        {
            WriteStringLen16(value, value.Length);
            WriteChar16('\0');
        }

        public void WriteStringLen8(string value, int len)
        {
            for (int i = 0; i < len; i++)
            {
                WriteChar8(i < value.Length ? value[i] : '\0');
            }
        }

        public void WriteStringLen16(string value, int len)
        {
            for (int i = 0; i < len; i++)
            {
                WriteChar16(i < value.Length ? value[i] : '\0');
            }
        }

        public void WriteByteArray(byte[] value)
        {
            Put((byte[]) value.Clone(), false);
        }
    }

    public class DWSwapEndianBuffer : DWEndianBuffer
    {
        public DWSwapEndianBuffer()
        {
        }

        public DWSwapEndianBuffer(int capacity, int expandSize) : base(capacity, expandSize)
        {
        }

        protected override bool Swap
        {
            get { return true; }
        }
    }
}
