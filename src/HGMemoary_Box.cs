/*
 * Owns one unmanaged block from Marshal.AllocHGlobal that only grows: check_enough swaps in a
 * fresh, uninitialized block when the current one is too small, discarding old contents, and clear
 * or the finalizer releases it.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;

public partial class HGMemoary_Box
{
    private int _size = 0;
    private IntPtr _ptr = IntPtr.Zero;


    public HGMemoary_Box(int defaultsize)
    {
        check_enough(defaultsize);
    }

    ~HGMemoary_Box()
    {
        clear();
    }

    public void check_enough(int want)
    {
        // An existing block of equal or larger size is kept, so a request of zero or less
        // allocates nothing.
        if (size < want)
        {
            clear();
            _size = want;
            _ptr = Marshal.AllocHGlobal(size);
        }
    }
    /// <summary>
    /// Frees the native block, if any, and leaves the box empty.
    /// </summary>
    public void clear()
    {
        if (_ptr != IntPtr.Zero)
        {
            Marshal.FreeHGlobal(_ptr);
            _ptr = IntPtr.Zero;
        }
        _size = 0;
    }
    public static implicit operator IntPtr(HGMemoary_Box box)
    {
        return box._ptr;
    }
    public int size
    {
        get
        {
            return _size;
        }
    }
    public IntPtr ptr
    {
        get
        {
            return _ptr;
        }
    }
};
