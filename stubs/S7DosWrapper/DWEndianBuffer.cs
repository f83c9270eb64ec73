// Stand-in for the driver wrapper assembly: the endian buffers.
using System;

namespace Siemens.Automation.OnlineAccess.ConvertEndian
{
    public class DWEndianBuffer
    {
        public DWEndianBuffer()
        {
        }
        public DWEndianBuffer(int capacity, int expandSize)
        {
        }
        public int Pos { get; set; }
        public int Size { get; set; }
        public byte[] GetBuffer()
        {
            return default;
        }
        public void SetBuffer(byte[] buffer)
        {
        }
        public byte ReadUInt8()
        {
            return default;
        }
        public ushort ReadUInt16()
        {
            return default;
        }
        public uint ReadUInt32()
        {
            return default;
        }
        public ulong ReadUInt64()
        {
            return default;
        }
        public sbyte ReadInt8()
        {
            return default;
        }
        public short ReadInt16()
        {
            return default;
        }
        public int ReadInt32()
        {
            return default;
        }
        public long ReadInt64()
        {
            return default;
        }
        public void WriteUInt8(byte value)
        {
        }
        public void WriteUInt16(ushort value)
        {
        }
        public void WriteUInt32(uint value)
        {
        }
        public void WriteUInt64(ulong value)
        {
        }
        public void WriteInt8(sbyte value)
        {
        }
        public void WriteInt16(short value)
        {
        }
        public void WriteInt32(int value)
        {
        }
        public void WriteInt64(long value)
        {
        }
        public float ReadFloat32()
        {
            return default;
        }
        public double ReadDouble64()
        {
            return default;
        }
        public void WriteFloat32(float value)
        {
        }
        public void WriteDouble64(double value)
        {
        }
        public char ReadChar8()
        {
            return default;
        }
        public char ReadChar16()
        {
            return default;
        }
        public string ReadStringZero8()
        {
            return default;
        }
        public string ReadStringZero16()
        {
            return default;
        }
        public string ReadStringLen8(int len)
        {
            return default;
        }
        public string ReadStringLen16(int len)
        {
            return default;
        }
        public void WriteChar8(char value)
        {
        }
        public void WriteChar16(char value)
        {
        }
        public void WriteStringZero8(string value)
        {
        }
        public void WriteStringZero16(string value)
        {
        }
        public void WriteStringLen8(string value, int len)
        {
        }
        public void WriteStringLen16(string value, int len)
        {
        }
        public void WriteByteArray(byte[] value)
        {
        }
    }

    public class DWSwapEndianBuffer
    {
        public DWSwapEndianBuffer()
        {
        }
        public DWSwapEndianBuffer(int capacity, int expandSize)
        {
        }
        public int Pos { get; set; }
        public int Size { get; set; }
        public byte[] GetBuffer()
        {
            return default;
        }
        public void SetBuffer(byte[] buffer)
        {
        }
        public byte ReadUInt8()
        {
            return default;
        }
        public ushort ReadUInt16()
        {
            return default;
        }
        public uint ReadUInt32()
        {
            return default;
        }
        public ulong ReadUInt64()
        {
            return default;
        }
        public sbyte ReadInt8()
        {
            return default;
        }
        public short ReadInt16()
        {
            return default;
        }
        public int ReadInt32()
        {
            return default;
        }
        public long ReadInt64()
        {
            return default;
        }
        public void WriteUInt8(byte value)
        {
        }
        public void WriteUInt16(ushort value)
        {
        }
        public void WriteUInt32(uint value)
        {
        }
        public void WriteUInt64(ulong value)
        {
        }
        public void WriteInt8(sbyte value)
        {
        }
        public void WriteInt16(short value)
        {
        }
        public void WriteInt32(int value)
        {
        }
        public void WriteInt64(long value)
        {
        }
        public float ReadFloat32()
        {
            return default;
        }
        public double ReadDouble64()
        {
            return default;
        }
        public void WriteFloat32(float value)
        {
        }
        public void WriteDouble64(double value)
        {
        }
        public char ReadChar8()
        {
            return default;
        }
        public char ReadChar16()
        {
            return default;
        }
        public string ReadStringZero8()
        {
            return default;
        }
        public string ReadStringZero16()
        {
            return default;
        }
        public string ReadStringLen8(int len)
        {
            return default;
        }
        public string ReadStringLen16(int len)
        {
            return default;
        }
        public void WriteChar8(char value)
        {
        }
        public void WriteChar16(char value)
        {
        }
        public void WriteStringZero8(string value)
        {
        }
        public void WriteStringZero16(string value)
        {
        }
        public void WriteStringLen8(string value, int len)
        {
        }
        public void WriteStringLen16(string value, int len)
        {
        }
        public void WriteByteArray(byte[] value)
        {
        }
    }
}
