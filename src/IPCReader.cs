/*
 * Reads typed values in sequence from an unmanaged memory range it does not allocate or free, much
 * like a forward binary reader. m_start and m_end fix the range, and m_ptr is the cursor. Each
 * Read method checks that the value ends at or before m_end, then reads at m_ptr and advances by
 * the value's size. Seek and Position move the cursor within the same range.
 */
using System.IO;
using System.Text;
using System;
using System.Runtime.InteropServices;

public class IPCReader
{
    /// <summary>
    /// m_start and m_end stay fixed after construction; m_ptr is kept between them by the bounds
    /// checks in the reads and in Seek.
    /// </summary>
    private IntPtr m_start;
    private IntPtr m_end;
    private IntPtr m_ptr;

    /// <summary>
    /// Reinterprets the bit pattern, so 200 becomes 200 - 256 = -56, while 0 through 127 are
    /// unchanged.
    /// </summary>
    private static sbyte Byte2Sbyte(byte b)
    {
        if (b > 127)
        {
            return (sbyte)(b - 256);
        }
        else
        {
            return (sbyte)(b);
        }
    }
    private static byte Sbyte2Byte(sbyte s)
    {
        if (s < 0)
        {
            return (byte)(s + 256);
        }
        else
        {
            return (byte)(s);
        }
    }
    /// <summary>
    /// nsize is not validated, so the caller must guarantee that beginPtr really has nsize readable
    /// bytes for as long as the reader is used.
    /// </summary>
    unsafe public IPCReader(IntPtr beginPtr, long nsize)
    {
        m_start = m_ptr = beginPtr;
        m_end = new IntPtr(m_start.ToInt64() + nsize);
    }

    public object ReadObject(System.Type t)
    {
        // The read is allowed when it ends exactly at m_end: with Length 8 at Position 4 a
        // four-byte struct fits, but an eight-byte one throws before any memory is touched.
        if ((m_ptr + Marshal.SizeOf(t)).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        object obj = Marshal.PtrToStructure(m_ptr, t);
        m_ptr += Marshal.SizeOf(t);
        return (obj);
    }
    /// <summary>
    /// Fills the given instance in place, so obj must be something Marshal.PtrToStructure can fill,
    /// such as a class with sequential or explicit layout.
    /// </summary>
    public object ReadObject(object obj)
    {
        if ((m_ptr + Marshal.SizeOf(obj)).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        Marshal.PtrToStructure(m_ptr, obj);
        m_ptr += Marshal.SizeOf(obj);
        return (obj);
    }
    public byte[] ReadBytes(int len)
    {
        if ((m_ptr + len).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        byte[] ret = new byte[len];
        Marshal.Copy(m_ptr, ret, 0, len);
        m_ptr += len;
        return (ret);
    }
    /// <summary>
    /// Only the source range is checked; desc must already hold at least len bytes or Marshal.Copy
    /// throws after the check.
    /// </summary>
    public void ReadBytes(ref byte[] desc, int len)
    {
        if ((m_ptr + len).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        Marshal.Copy(m_ptr, desc, 0, len);
        m_ptr += len;
    }
    /// <summary>
    /// Copies one byte at a time into raw memory with no check on the destination, so desc must
    /// point to at least len writable bytes.
    /// </summary>
    unsafe public void ReadBytes(byte* desc, int len)
    {
        if ((m_ptr + len).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        for (int i = 0; i < len; ++i)
        {
            desc[i] = Marshal.ReadByte(m_ptr, i);
        }

        m_ptr += len;
    }
    public sbyte ReadSByte()
    {
        if ((m_ptr + 1).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        byte ret = Marshal.ReadByte(m_ptr);
        m_ptr += Marshal.SizeOf(ret);
        return Byte2Sbyte(ret);
    }
    public Int16 ReadInt16()
    {
        if ((m_ptr + 2).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        // Marshal.ReadInt16 uses the host byte order with no conversion, so the data must have
        // been written in the same order; the same holds for every multi-byte read below.
        Int16 ret = Marshal.ReadInt16(m_ptr);
        m_ptr += Marshal.SizeOf(ret);
        return ret;
    }
    public Int32 ReadInt32()
    {
        if ((m_ptr + 4).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        Int32 ret = Marshal.ReadInt32(m_ptr);
        m_ptr += Marshal.SizeOf(ret);
        return ret;
    }
    public Int64 ReadInt64()
    {
        if ((m_ptr + 8).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        Int64 ret = Marshal.ReadInt64(m_ptr);
        m_ptr += Marshal.SizeOf(ret);
        return ret;
    }
    public byte ReadByte()
    {
        if ((m_ptr + 1).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        byte ret = Marshal.ReadByte(m_ptr);
        m_ptr += Marshal.SizeOf(ret);
        return ret;
    }
    public UInt16 ReadUInt16()
    {
        if ((m_ptr + 2).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        Int16 i16 = Marshal.ReadInt16(m_ptr);
        m_ptr += Marshal.SizeOf(i16);
        // Keeps the bits and changes only the type, so a stored -1 is returned as 65535.
        UInt16 ret = BitConverter.ToUInt16(BitConverter.GetBytes(i16), 0);
        return ret;
    }
    public UInt32 ReadUInt32()
    {
        if ((m_ptr + 4).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        Int32 i32 = Marshal.ReadInt32(m_ptr);
        m_ptr += Marshal.SizeOf(i32);
        UInt32 ret = BitConverter.ToUInt32(BitConverter.GetBytes(i32), 0);
        return ret;
    }
    public UInt64 ReadUInt64()
    {
        if ((m_ptr + 8).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        Int64 i64 = Marshal.ReadInt64(m_ptr);
        m_ptr += Marshal.SizeOf(i64);
        UInt64 ret = BitConverter.ToUInt64(BitConverter.GetBytes(i64), 0);
        return ret;
    }
    public float ReadSingle()
    {
        if ((m_ptr + 4).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        Int32 i32 = Marshal.ReadInt32(m_ptr);
        m_ptr += Marshal.SizeOf(i32);
        // The four bytes are taken as the IEEE float bits, not converted numerically: the integer
        // 1065353216 yields 1.0f.
        float ret = BitConverter.ToSingle(BitConverter.GetBytes(i32), 0);
        return ret;
    }
    public double ReadDouble()
    {
        if ((m_ptr + 8).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        Int64 i64 = Marshal.ReadInt64(m_ptr);
        m_ptr += Marshal.SizeOf(i64);
        double ret = BitConverter.ToDouble(BitConverter.GetBytes(i64), 0);
        return ret;
    }
    public IntPtr ReadIntPtr()
    {
        // IntPtr.Size depends on the process, 4 or 8 bytes, so the data must come from a writer
        // with the same pointer width.
        if ((m_ptr + IntPtr.Size).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        IntPtr ret = Marshal.ReadIntPtr(m_ptr);
        m_ptr += Marshal.SizeOf(ret);
        return ret;
    }
    /// <summary>
    /// Reads a fixed-width field of len bytes, not len characters, and trims only trailing NULs, so
    /// a NUL in the middle stays in the string.
    /// </summary>
    public string ReadFixString(int len)
    {
        if ((m_ptr + len).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        string ret = Encoding.UTF8.GetString(ReadBytes(len)).TrimEnd('\0');
        return ret;
    }
    public string ReadFixString(int len, System.Text.Encoding encoding)
    {
        if ((m_ptr + len).ToInt64() > m_end.ToInt64())
        {
            throw new System.Exception("IPCReader exception: read overflow.");
        }
        string ret = encoding.GetString(ReadBytes(len)).TrimEnd('\0');
        return ret;
    }

    public IntPtr GetPtr()
    {
        return m_ptr;
    }
    //file system
    public long Length
    {
        get
        {
            return m_end.ToInt64() - m_start.ToInt64();
        }
    }

    /// <summary>
    /// Setting goes through Seek with SeekOrigin.Begin, so an out-of-range position throws instead
    /// of moving the cursor.
    /// </summary>
    public long Position
    {
        set
        {
            Seek(value, SeekOrigin.Begin);
        }
        get
        {
            return m_ptr.ToInt64() - m_start.ToInt64();
        }
    }
    /// <summary>
    /// Only Begin and Current are supported; End throws. The target may equal m_end, which leaves
    /// nothing to read. Example: with Length 10 at Position 6, Seek(-7) targets -1 and throws, and
    /// m_ptr stays where it was.
    /// </summary>
    public IntPtr Seek(long seeklen, SeekOrigin origin = SeekOrigin.Current)
    {
        switch (origin)
        {
            case SeekOrigin.Begin:
                {
                    IntPtr np = new IntPtr(m_start.ToInt64() + seeklen);
                    if (np.ToInt64() < m_start.ToInt64() || np.ToInt64() > m_end.ToInt64())
                    {
                        throw new System.Exception("IPCReader exception: seek out range.");
                    }
                    m_ptr = np;
                    return m_ptr;
                }
            case SeekOrigin.Current:
                {
                    IntPtr np = new IntPtr(m_ptr.ToInt64() + seeklen);
                    if (np.ToInt64() < m_start.ToInt64() || np.ToInt64() > m_end.ToInt64())
                    {
                        throw new System.Exception("IPCReader exception: seek out range.");
                    }
                    m_ptr = np;
                    return m_ptr;
                }
            default:
                throw new System.Exception("IPCReader exception: seek not suply this SeekOrigin.");
        }

    }
}
