/*
 * Wraps IntPtr in a struct with arithmetic, equality and implicit conversions to and from int,
 * long and IntPtr, so that IPCWriter can add offsets to addresses and compare them as numbers.
 */
using System;
using System.Runtime.CompilerServices;

public struct intptr
{
    public static readonly intptr Zero = new intptr(IntPtr.Zero);

    public static int Size => IntPtr.Size;

    private IntPtr m_intptr;

    public intptr(IntPtr value)
    {
        m_intptr = value;
    }

    public intptr(int value)
    {
        m_intptr = (IntPtr)value;
    }

    /// <summary>
    /// In a 32-bit process, converting a long outside the int range to IntPtr throws
    /// OverflowException.
    /// </summary>
    public intptr(long value)
    {
        m_intptr = (IntPtr)value;
    }

    /// <summary>
    /// + and - return long, not intptr; the implicit conversion from long turns a result back
    /// into an intptr, as IPCWriter does.
    /// </summary>
    public static long operator +(intptr value1, intptr value2)
    {
        return value1.ToInt64() + value2.ToInt64();
    }

    public static long operator -(intptr value1, intptr value2)
    {
        return value1.ToInt64() - value2.ToInt64();
    }

    public static bool operator ==(intptr value1, intptr value2)
    {
        return value1.m_intptr == value2.m_intptr;
    }

    public static bool operator !=(intptr value1, intptr value2)
    {
        return value1.m_intptr != value2.m_intptr;
    }

    public static implicit operator intptr(IntPtr value)
    {
        return new intptr(value);
    }

    public static implicit operator intptr(int value)
    {
        return new intptr(value);
    }

    public static explicit operator int(intptr value)
    {
        return (int)value.m_intptr;
    }

    /// <summary>
    /// The implicit conversion to long lets intptr values be compared with &lt; and &gt; directly,
    /// as IPCWriter's bounds checks do.
    /// </summary>
    public static implicit operator long(intptr value)
    {
        return (long)value.m_intptr;
    }

    public static implicit operator IntPtr(intptr value)
    {
        return value.m_intptr;
    }

    public static implicit operator intptr(long value)
    {
        return new intptr(value);
    }

    /// <summary>
    /// An intptr compares by address; any other object is handed to IntPtr.Equals, so a boxed
    /// IntPtr holding the same address also counts as equal.
    /// </summary>
    public override bool Equals(object obj)
    {
        if (obj is intptr)
            return m_intptr == ((intptr)obj).m_intptr;
        return m_intptr.Equals(obj);
    }

    /// <summary>
    /// Uses IntPtr's hash, so values that are equal by address also hash alike.
    /// </summary>
    public override int GetHashCode()
    {
        return m_intptr.GetHashCode();
    }

    public int ToInt32()
    {
        return m_intptr.ToInt32();
    }

    public long ToInt64()
    {
        return m_intptr.ToInt64();
    }

    public override string ToString()
    {
        return m_intptr.ToString();
    }

    public string ToString(string format)
    {
        return m_intptr.ToString(format);
    }
}
