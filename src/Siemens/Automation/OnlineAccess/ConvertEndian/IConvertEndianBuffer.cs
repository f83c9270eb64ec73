using System;

namespace Siemens.Automation.OnlineAccess.ConvertEndian
{
  /// <summary>
  /// Reads and writes values at the current position of a byte buffer; EndianBuffer implements it
  /// in host byte order and SwapEndianBuffer in swapped order.
  /// </summary>
  public interface IConvertEndianBuffer
  {
    byte ReadUInt8();
    ushort ReadUInt16();
    uint ReadUInt32();
    ulong ReadUInt64();
    sbyte ReadInt8();
    short ReadInt16();
    int ReadInt32();
    long ReadInt64();
    void WriteUInt8(byte value);
    void WriteUInt16(ushort value);
    void WriteUInt32(uint value);
    void WriteUInt64(ulong value);
    void WriteInt8(sbyte value);
    void WriteInt16(short value);
    void WriteInt32(int value);
    void WriteInt64(long value);
    float ReadFloat32();
    double ReadDouble64();
    void WriteFloat32(float value);
    void WriteDouble64(double value);
    char ReadChar8();
    char ReadChar16();
    string ReadStringZero8();
    string ReadStringZero16();
    string ReadStringLen8(int len);
    string ReadStringLen16(int len);
    void WriteChar8(char value);
    void WriteChar16(char value);
    void WriteStringZero8(string value);
    void WriteStringZero16(string value);
    void WriteStringLen8(string value, int len);
    void WriteStringLen16(string value, int len);
    void WriteByteArray(byte[] value);
  }
}
