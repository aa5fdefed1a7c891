/*
 * LFIndex carries an Int64 with implicit conversions both ways. LFByteInt holds 64 raw bits and
 * can load up to 8 bytes from an IPCReader into them.
 */
using System;
using UnityEngine;

public struct LFIndex
{
    private Int64 val;
    public LFIndex(Int64 v)
    {
        val = v;
    }
    public static implicit operator Int64(LFIndex value)
    {
        return value.val;
    }
    public static implicit operator LFIndex(Int64 value)
    {
        return new LFIndex(value);
    }
};

internal struct LFByteInt
{
    private ulong ul;
    public LFByteInt(UInt64 u = 0)
    {
        ul = u;
    }
    public LFByteInt(Int64 s)
    {
        ul = (ulong)(s);
    }
    public void Reset(UInt64 u = 0)
    {
        ul = u;
    }
    public void Reset(Int64 s)
    {
        ul = (ulong)(s);
    }
    public static implicit operator UInt64(LFByteInt lbi)
    {
        return lbi.ul;
    }
    public static implicit operator Int64(LFByteInt lbi)
    {
        return (Int64)(lbi.ul);
    }
    /// <summary>
    /// A request for more than 8 bytes returns -1 without reading. Otherwise ul is zeroed and the
    /// bytes fill its lowest addresses, so on a little-endian host the bytes 0x34 0x12 with sz 2
    /// give 0x1234.
    /// </summary>
    unsafe public int ReadFromBuf(ref IPCReader br, int sz)
    {
        if (sz > 8)
        {
            return -1;
        }
        ul = 0;
        fixed (ulong* p = &ul)
        {
            br.ReadBytes((byte*)p, sz);
        }
        return sz;
    }
};
