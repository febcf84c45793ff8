/*
 * Declares the kernel32 calls that choose which serial line events to watch and then wait for one
 * of them, with the event bits held in a flags enum.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace customizerDriversLib.Interop.Windows.Win32
{
    /// <summary>
    /// Communication event calls of kernel32.dll.
    /// </summary>
    static class Kernel32_Comms
    {
        /// <summary>
        /// The values combine bitwise; for example, EV_RxChar | EV_Err is 0x0081.
        /// </summary>
        [Flags]
        internal enum CommMaskOptions : uint
        {
            EV_RxChar = 0x0001,
            EV_RxFlag = 0x0002,
            EV_TxEmpty = 0x0004,
            EV_Cts = 0x0008,
            EV_Dsr = 0x0010,
            EV_Rlsd = 0x0020,
            EV_Break = 0x0040,
            EV_Err = 0x0080,
            EV_Ring = 0x0100
        }

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool SetCommMask(SafeFileHandle hFile, CommMaskOptions dwEvtMask);

        /// <summary>
        /// On completion, lpEvtMask holds the subset of the events set with SetCommMask that
        /// actually occurred.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool WaitCommEvent(SafeFileHandle hFile, out CommMaskOptions lpEvtMask,
            ref NativeOverlapped lpOverlapped);
    }
}
