/*
 * Writes primitive values, blittable structures and byte ranges one after another into a
 * fixed-size unmanaged memory block, moving a cursor forward after each write. The block is given
 * as a start address and a byte length. Every write first checks that the cursor plus the value's
 * size stays within the block; if it does not, the write throws and the cursor stays where it was.
 * Seek and Position move the cursor relative to the start, the current point or the end, and
 * GetPtr returns the address where the next value will land.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

public class IPCWriter
{
    /// <summary>
    /// First byte of the block; fixed after construction and the base that Position is measured
    /// from.
    /// </summary>
    private intptr m_start;
    /// <summary>
    /// One past the last usable byte; a write that ends exactly here passes the overflow check.
    /// </summary>
    private intptr m_end;
    /// <summary>
    /// Address of the next write; Seek keeps it between m_start and m_end inclusive.
    /// </summary>
    private intptr m_ptr;
    /// <summary>
    /// The caller owns the memory and must keep nsize bytes valid for as long as the writer is
    /// used; for example, nsize 16 gives m_end = start + 16.
    /// </summary>
    public IPCWriter(intptr beginPtr, long nsize)
    {
        this.m_start = this.m_ptr = beginPtr;
        this.m_end = this.m_start + nsize;
    }
    public void Write(object val)
    {
        if (val != null)
        {
            // The size comes from Marshal.SizeOf on the boxed value, so val must be a type the
            // marshaler can lay out; a null val writes nothing.
            if (m_ptr + Marshal.SizeOf(val) > m_end)
                throw new Exception("IPCWriter exception: write overflow.");
            // Passing false means nothing already stored at the target is freed before the
            // structure is copied over it.
            Marshal.StructureToPtr(val, m_ptr, false);
            m_ptr += Marshal.SizeOf(val);
        }
    }
    public void Write(byte[] buffer)
    {
        if (buffer != null)
        {
            if (m_ptr + buffer.Length > m_end)
                throw new Exception("IPCWriter exception: write overflow.");
            Marshal.Copy(buffer, 0, m_ptr, buffer.Length);
            m_ptr += buffer.Length;
        }
    }
    public void Write(byte[] buffer, int index, int count)
    {
        // A null buffer or a count of zero or less writes nothing and leaves the cursor unmoved.
        if (buffer != null && count > 0)
        {
            if (m_ptr + count > m_end)
                throw new Exception("IPCWriter exception: write overflow.");
            Marshal.Copy(buffer, index, m_ptr, count);
            m_ptr += count;
        }
    }
    public unsafe void Write(byte* buffer, int index, int count)
    {
        if (buffer != null && count > 0)
        {
            if (m_ptr + count > m_end)
                throw new Exception("IPCWriter exception: write overflow.");
            // Copies byte by byte from buffer[index] onward to offsets 0 through count-1 past the
            // cursor.
            for (int i = 0; i < count; i++)
            {
                Marshal.WriteByte(m_ptr, i, buffer[index + i]);
            }
            m_ptr += count;
        }
    }
    public void Write(sbyte val)
    {
        if (m_ptr + Marshal.SizeOf(val) > m_end)
            throw new Exception("IPCWriter exception: write overflow.");
        Marshal.WriteByte(m_ptr, (byte)val);
        m_ptr += Marshal.SizeOf(val);
    }
    public void Write(Int16 val)
    {
        if (m_ptr + Marshal.SizeOf(val) > m_end)
            throw new Exception("IPCWriter exception: write overflow.");
        Marshal.WriteInt16(m_ptr, val);
        m_ptr += Marshal.SizeOf(val);
    }
    public void Write(Int32 val)
    {
        if (m_ptr + Marshal.SizeOf(val) > m_end)
            throw new Exception("IPCWriter exception: write overflow.");
        Marshal.WriteInt32(m_ptr, val);
        m_ptr += Marshal.SizeOf(val);
    }
    public void Write(Int64 val)
    {
        if (m_ptr + Marshal.SizeOf(val) > m_end)
            throw new Exception("IPCWriter exception: write overflow.");
        Marshal.WriteInt64(m_ptr, val);
        m_ptr += Marshal.SizeOf(val);
    }
    public void Write(byte val)
    {
        if (m_ptr + Marshal.SizeOf(val) > m_end)
            throw new Exception("IPCWriter exception: write overflow.");
        Marshal.WriteByte(m_ptr, val);
        m_ptr += Marshal.SizeOf(val);
    }
    public void Write(UInt16 val)
    {
        if (m_ptr + Marshal.SizeOf(val) > m_end)
            throw new Exception("IPCWriter exception: write overflow.");
        // The BitConverter round trip reinterprets the bits as signed, so 65535 is stored as -1
        // with the same two bytes.
        Marshal.WriteInt16(m_ptr, BitConverter.ToInt16(BitConverter.GetBytes(val), 0));
        m_ptr += Marshal.SizeOf(val);
    }
    public void Write(UInt32 val)
    {
        if (m_ptr + Marshal.SizeOf(val) > m_end)
            throw new Exception("IPCWriter exception: write overflow.");
        // The same bit reinterpretation for 32 bits, so 0xFFFFFFFF is written as -1.
        Marshal.WriteInt32(m_ptr, BitConverter.ToInt32(BitConverter.GetBytes(val), 0));
        m_ptr += Marshal.SizeOf(val);
    }
    public void Write(UInt64 val)
    {
        if (m_ptr + Marshal.SizeOf(val) > m_end)
            throw new Exception("IPCWriter exception: write overflow.");
        Marshal.WriteInt64(m_ptr, BitConverter.ToInt64(BitConverter.GetBytes(val), 0));
        m_ptr += Marshal.SizeOf(val);
    }
    public void Write(IntPtr val)
    {
        if (m_ptr + Marshal.SizeOf(val) > m_end)
            throw new Exception("IPCWriter exception: write overflow.");
        Marshal.WriteIntPtr(m_ptr, val);
        m_ptr += Marshal.SizeOf(val);
    }
    public intptr GetPtr()
    {
        return m_ptr;
    }
    /// <summary>
    /// Each origin computes a target and accepts it only if it lies within [m_start, m_end]; the
    /// end itself is valid, so Seek(0, SeekOrigin.End) places the cursor after the last byte. A
    /// target outside that range throws and leaves the cursor where it was.
    /// </summary>
    public intptr Seek(long seeklen, SeekOrigin origin = SeekOrigin.Current)
    {
        switch (origin)
        {
            case SeekOrigin.Begin:
                {
                    intptr tmp = this.m_start + seeklen;
                    if ((long)tmp < (long)m_start || (long)tmp > (long)m_end)
                        throw new Exception("IPCWriter exception: seek out range.");
                    m_ptr = tmp;
                }
                return this.m_ptr;
            case SeekOrigin.Current:
                {
                    intptr tmp = m_ptr + seeklen;
                    if ((long)tmp < (long)m_start || (long)tmp > (long)m_end)
                        throw new Exception("IPCWriter exception: seek out range.");
                    m_ptr = tmp;
                }
                return this.m_ptr;
            case SeekOrigin.End:
                {
                    // From the end, only zero or negative offsets pass the range check; with a
                    // 16-byte block, Seek(-4, SeekOrigin.End) gives Position 12.
                    intptr tmp = this.m_end + seeklen;
                    if ((long)tmp < (long)m_start || (long)tmp > (long)m_end)
                        throw new Exception("IPCWriter exception: seek out range.");
                    m_ptr = tmp;
                }
                return this.m_ptr;
            default:
                throw new Exception("IPCWriter exception: seek not suply this SeekOrigin.");
        }
    }
    public long Position
    {
        get
        {
            // Byte offset from the start of the block; intptr subtraction already yields a long.
            return this.m_ptr - this.m_start;
        }
        set
        {
            Seek(value, SeekOrigin.Begin);
        }
    }
}
