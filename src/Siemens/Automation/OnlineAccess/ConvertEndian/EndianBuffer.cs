/*
 * Provides typed readers and writers over a byte buffer with a settable position, and hands all
 * the work to a wrapped buffer object. EndianBuffer forwards every call to a DWEndianBuffer.
 * SwapEndianBuffer overrides every member to forward to a DWSwapEndianBuffer instead. Callers
 * normally get an instance from CreateBuffer, which compares the requested byte order with the
 * host's and picks the swapping variant only when the two differ. Because every member is virtual,
 * code written against EndianBuffer or IConvertEndianBuffer works with either variant.
 */
using System;

namespace Siemens.Automation.OnlineAccess.ConvertEndian
{
  public class EndianBuffer : IConvertEndianBuffer
  {
    internal const int EB_DEF_CAP = 16000;
    internal const int EB_DEF_EXP = 4000;
    /// <summary>
    /// Assigned only in the two constructors. The base members below use only this object.
    /// </summary>
    private readonly DWEndianBuffer m_DwBuffer;

    /// <summary>
    /// Pos and Size are read from the wrapped buffer, so they describe the same object that the
    /// Read and Write calls use.
    /// </summary>
    public virtual int Pos
    {
      get
      {
        return m_DwBuffer.Pos;
      }
      set
      {
        m_DwBuffer.Pos = value;
      }
    }

    public virtual int Size
    {
      get
      {
        return m_DwBuffer.Size;
      }
    }

    /// <summary>
    /// Both accessors pass straight through to GetBuffer and SetBuffer. Whether the array is shared
    /// or copied is up to the wrapped buffer.
    /// </summary>
    public virtual byte[] Buffer
    {
      get
      {
        return m_DwBuffer.GetBuffer();
      }
      set
      {
        m_DwBuffer.SetBuffer(value);
      }
    }
      
    public EndianBuffer()
    {
      m_DwBuffer = new DWEndianBuffer();
    }

    /// <summary>
    /// capacity and expandSize are passed on unchecked. Any validation happens in DWEndianBuffer.
    /// </summary>
    public EndianBuffer(int capacity, int expandSize)
    {
        m_DwBuffer = new DWEndianBuffer(capacity, expandSize);
    }

    #region Common method

    /// <summary>
    /// little names the byte order the caller wants. On a little-endian host
    /// (BitConverter.IsLittleEndian true), CreateBuffer(true) returns a plain EndianBuffer and
    /// CreateBuffer(false) returns a SwapEndianBuffer. On a big-endian host the choice reverses.
    /// Either way the declared type is EndianBuffer.
    /// </summary>
    public static EndianBuffer CreateBuffer(bool little)
    {
      if (little != System.BitConverter.IsLittleEndian)
      {
        return new SwapEndianBuffer();
      }

      return new EndianBuffer();
    }

    /// <summary>
    /// Uses the same byte-order rule as the parameterless overload and passes capacity and
    /// expandSize to whichever variant it builds.
    /// </summary>
    public static EndianBuffer CreateBuffer(bool little, int capacity, int expandSize)
    {
      if (little != System.BitConverter.IsLittleEndian)
      {
       return new SwapEndianBuffer(capacity, expandSize);
      }

      return new EndianBuffer(capacity, expandSize);
    }

    #endregion

    #region <IConvertEndianBuffer implement>

    /// <summary>
    /// Each Read and Write method forwards exactly one call. The byte layout of each value and the
    /// movement of the position are decided by the wrapped buffer, not here.
    /// </summary>
    public virtual byte ReadUInt8()
    {
      return m_DwBuffer.ReadUInt8();
    }

    public virtual UInt16 ReadUInt16()
    {
      return m_DwBuffer.ReadUInt16();
    }
   
    public virtual UInt32 ReadUInt32()
    {
      return m_DwBuffer.ReadUInt32();
    }
    
    public virtual UInt64 ReadUInt64()
    {
      return m_DwBuffer.ReadUInt64();
    }
    
    public virtual SByte ReadInt8()
    {
      return m_DwBuffer.ReadInt8();
    }
    
    public virtual Int16 ReadInt16()
    {
      return m_DwBuffer.ReadInt16();
    }
    
    public virtual int ReadInt32()
    {
      return m_DwBuffer.ReadInt32();
    }
    
    public virtual Int64 ReadInt64()
    {
      return m_DwBuffer.ReadInt64();
    }

    public virtual void WriteUInt8(byte value)
    {
      m_DwBuffer.WriteUInt8(value);
    }

    public virtual void WriteUInt16(UInt16 value)
    {
      m_DwBuffer.WriteUInt16(value);
    }

    public virtual void WriteUInt32(UInt32 value)
    {
      m_DwBuffer.WriteUInt32(value);
    }
        
    public virtual void WriteUInt64(UInt64 value)
    {
      m_DwBuffer.WriteUInt64(value);
    }
    
    public virtual void WriteInt8(SByte value)
    {
      m_DwBuffer.WriteInt8(value);
    }
   
    public virtual void WriteInt16(Int16 value)
    {
      m_DwBuffer.WriteInt16(value);
    }
   
    public virtual void WriteInt32(Int32 value)
    {
      m_DwBuffer.WriteInt32(value);
    }
    
    public virtual void WriteInt64(Int64 value)
    {
      m_DwBuffer.WriteInt64(value);
    }

    public virtual Single ReadFloat32()
    {
      return m_DwBuffer.ReadFloat32();
    }

    public virtual Double ReadDouble64()
    {
      return m_DwBuffer.ReadDouble64();
    }
 
    public virtual void WriteFloat32(Single value)
    {
      m_DwBuffer.WriteFloat32(value);
    }
    
    public virtual void WriteDouble64(Double value)
    {
      m_DwBuffer.WriteDouble64(value);
    }

    public virtual Char ReadChar8()
    {
      return m_DwBuffer.ReadChar8();
    }
    
    public virtual Char ReadChar16()
    {
      return m_DwBuffer.ReadChar16();
    }

    public virtual string ReadStringZero8()
    {
      return m_DwBuffer.ReadStringZero8();
    }
   
    public virtual string ReadStringZero16()
    {
      return m_DwBuffer.ReadStringZero16();
    }
    
    /// <summary>
    /// len is passed through without a check, so its bounds and meaning are whatever DWEndianBuffer
    /// enforces. The same holds for the Len writers below.
    /// </summary>
    public virtual string ReadStringLen8(int len)
    {
      return m_DwBuffer.ReadStringLen8(len);
    }
    
    public virtual string ReadStringLen16(int len)
    {
      return m_DwBuffer.ReadStringLen16(len);
    }

    public virtual void WriteChar8(Char value)
    {
      m_DwBuffer.WriteChar8(value);
    }
   
    public virtual void WriteChar16(Char value)
    {
      m_DwBuffer.WriteChar16(value);
    }
   
    public virtual void WriteStringZero8(string value)
    {
      m_DwBuffer.WriteStringZero8(value);
    }
    public virtual void WriteStringZero16(string value)
    {
      m_DwBuffer.WriteStringZero16(value);
    }
   
    public virtual void WriteStringLen8(string value, int len)
    {
      m_DwBuffer.WriteStringLen8(value, len);
    }
   
    public virtual void WriteStringLen16(string value, int len)
    {
      m_DwBuffer.WriteStringLen16(value, len);
    }
  
    /// <summary>
    /// The array is forwarded as given, null included, and written through the same buffer as the
    /// typed values.
    /// </summary>
    public virtual void WriteByteArray(byte[] value)
    {
      m_DwBuffer.WriteByteArray(value);
    }
    #endregion
  }

  /// <summary>
  /// Overrides every member of EndianBuffer to route through m_DwSwapBuffer. A virtual member added
  /// to EndianBuffer later needs an override here too, or calls on a SwapEndianBuffer would reach
  /// the base class's own DWEndianBuffer and bypass the swapping buffer.
  /// </summary>
  public class SwapEndianBuffer : EndianBuffer
  {
    /// <summary>
    /// Assigned only in the constructors. Every override below reads it.
    /// </summary>
    private DWSwapEndianBuffer m_DwSwapBuffer;

    public override int Pos
    {
      get
      {
        return m_DwSwapBuffer.Pos;
      }
      set
      {
        m_DwSwapBuffer.Pos = value;
      }
    }

    public override int Size
    {
      get
      {
        return m_DwSwapBuffer.Size;
      }
    }

    public override byte[] Buffer
    {
      get
      {
        return m_DwSwapBuffer.GetBuffer();
      }
      set
      {
        m_DwSwapBuffer.SetBuffer(value);
      }
    }

    /// <summary>
    /// The implicit base() call runs first, so the base part builds its own default DWEndianBuffer
    /// before this constructor creates the swapping one.
    /// </summary>
    public SwapEndianBuffer()
    {
      m_DwSwapBuffer = new DWSwapEndianBuffer();
    }
    
    /// <summary>
    /// capacity and expandSize go only to DWSwapEndianBuffer. The base part is still built through
    /// EndianBuffer's parameterless constructor.
    /// </summary>
    public SwapEndianBuffer(int capacity, int expandSize)
    {
      m_DwSwapBuffer = new DWSwapEndianBuffer(capacity, expandSize);
    }

    #region <IConvertEndianBuffer implement>

    /// <summary>
    /// Single-byte reads and writes are overridden too, even though byte order does not affect
    /// them. This keeps all traffic on one buffer with one shared Pos, so mixing byte and
    /// multi-byte calls stays in step.
    /// </summary>
    public override byte ReadUInt8()
    {
      return m_DwSwapBuffer.ReadUInt8();
    }

    public override UInt16 ReadUInt16()
    {
      return m_DwSwapBuffer.ReadUInt16();
    }

    public override UInt32 ReadUInt32()
    {
      return m_DwSwapBuffer.ReadUInt32();
    }

    public override UInt64 ReadUInt64()
    {
      return m_DwSwapBuffer.ReadUInt64();
    }

    public override SByte ReadInt8()
    {
      return m_DwSwapBuffer.ReadInt8();
    }

    public override Int16 ReadInt16()
    {
      return m_DwSwapBuffer.ReadInt16();
    }

    public override int ReadInt32()
    {
      return m_DwSwapBuffer.ReadInt32();
    }

    public override Int64 ReadInt64()
    {
      return m_DwSwapBuffer.ReadInt64();
    }

    public override void WriteUInt8(byte value)
    {
      m_DwSwapBuffer.WriteUInt8(value);
    }

    public override void WriteUInt16(UInt16 value)
    {
      m_DwSwapBuffer.WriteUInt16(value);
    }

    public override void WriteUInt32(UInt32 value)
    {
      m_DwSwapBuffer.WriteUInt32(value);
    }

    public override void WriteUInt64(UInt64 value)
    {
      m_DwSwapBuffer.WriteUInt64(value);
    }

    public override void WriteInt8(SByte value)
    {
      m_DwSwapBuffer.WriteInt8(value);
    }

    public override void WriteInt16(Int16 value)
    {
      m_DwSwapBuffer.WriteInt16(value);
    }

    public override void WriteInt32(Int32 value)
    {
      m_DwSwapBuffer.WriteInt32(value);
    }

    public override void WriteInt64(Int64 value)
    {
      m_DwSwapBuffer.WriteInt64(value);
    }

    public override Single ReadFloat32()
    {
      return m_DwSwapBuffer.ReadFloat32();
    }

    public override Double ReadDouble64()
    {
      return m_DwSwapBuffer.ReadDouble64();
    }

    public override void WriteFloat32(Single value)
    {
      m_DwSwapBuffer.WriteFloat32(value);
    }

    public override void WriteDouble64(Double value)
    {
      m_DwSwapBuffer.WriteDouble64(value);
    }

    public override Char ReadChar8()
    {
      return m_DwSwapBuffer.ReadChar8();
    }

    public override Char ReadChar16()
    {
      return m_DwSwapBuffer.ReadChar16();
    }

    /// <summary>
    /// The string and character overrides also target the swapping buffer, so text and numbers
    /// written or read in one sequence share the same position and buffer.
    /// </summary>
    public override string ReadStringZero8()
    {
      return m_DwSwapBuffer.ReadStringZero8();
    }

    public override string ReadStringZero16()
    {
      return m_DwSwapBuffer.ReadStringZero16();
    }

    public override string ReadStringLen8(int len)
    {
      return m_DwSwapBuffer.ReadStringLen8(len);
    }

    public override string ReadStringLen16(int len)
    {
      return m_DwSwapBuffer.ReadStringLen16(len);
    }

    public override void WriteChar8(Char value)
    {
      m_DwSwapBuffer.WriteChar8(value);
    }

    public override void WriteChar16(Char value)
    {
      m_DwSwapBuffer.WriteChar16(value);
    }

    public override void WriteStringZero8(string value)
    {
      m_DwSwapBuffer.WriteStringZero8(value);
    }
    public override void WriteStringZero16(string value)
    {
      m_DwSwapBuffer.WriteStringZero16(value);
    }

    public override void WriteStringLen8(string value, int len)
    {
      m_DwSwapBuffer.WriteStringLen8(value, len);
    }

    public override void WriteStringLen16(string value, int len)
    {
      m_DwSwapBuffer.WriteStringLen16(value, len);
    }
    
    /// <summary>
    /// The last override keeps raw byte arrays on the same buffer and position as the typed writes
    /// above.
    /// </summary>
    public override void WriteByteArray(byte[] value)
    {
      m_DwSwapBuffer.WriteByteArray(value);
    }

    #endregion
  }
}
