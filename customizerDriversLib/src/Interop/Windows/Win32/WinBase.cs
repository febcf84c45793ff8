/*
 * Declares the serial control block and the calls that read and write it, with accessors for the
 * two line-control fields packed into its Flags word. A caller fills the structure with
 * GetCommState, changes fields such as FDtrControl, and writes it back with SetCommState.
 */
using Microsoft.Win32.SafeHandles;
using System.Runtime.InteropServices;

namespace customizerDriversLib.Interop.Windows.Win32
{
    /// <summary>
    /// Serial port state (winbase.h).
    /// </summary>
    static class WinBase
    {
        internal enum DtrOptions
        {
            DtrControlDisable = 0,
            DtrControlEnable = 1,
            DtrControlHandshake = 2
        }

        internal enum RtsOptions
        {
            RtsControlDisable = 0,
            RtsControlEnable = 1,
            RtsControlHandshake = 2,
            RtsControlToggle = 3
        }

        /// <summary>
        /// Sequential layout keeps the field order and sizes that the native calls read through the
        /// pointer they receive.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        internal struct DCB
        {
            public uint DCBlength;
            public uint BaudRate;
            public uint Flags;
            public ushort wReserved;
            public ushort XonLim;
            public ushort XoffLim;
            public byte ByteSize;
            public byte Parity;
            public byte StopBits;
            public sbyte XonChar;
            public sbyte XoffChar;
            public sbyte ErrorChar;
            public sbyte EofChar;
            public sbyte EvtChar;
            public ushort wReserved1;

            public DCB()
            {
                // Sets DCBlength to the marshalled size of this structure; a DCB made with default
                // instead of new() keeps it at zero.
                DCBlength = (uint)Marshal.SizeOf<DCB>();
            }

            // fDtrControl: bits 4-5 of the flags.
            public DtrOptions FDtrControl
            {
                // Per the bit range above, Flags 0x0010 reads as DtrControlEnable.
                get => (DtrOptions)BitUtil.GetBitsValue(4, 0x3, Flags);
                set => Flags = BitUtil.ClearAndSetBits(4, 0x3, (int)value, Flags);
            }

            // fRtsControl: bits 12-13 of the flags.
            public RtsOptions FRtsControl
            {
                // Per the bit range above, Flags 0x2000 reads as RtsControlHandshake.
                get => (RtsOptions)BitUtil.GetBitsValue(12, 0x3, Flags);
                set => Flags = BitUtil.ClearAndSetBits(12, 0x3, (int)value, Flags);
            }
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool GetCommState(SafeFileHandle hFile, ref DCB lpDCB);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool SetCommState(SafeFileHandle hFile, ref DCB lpDCB);
    }
}
