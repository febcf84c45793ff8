/*
 * Declares the kernel32 file functions used for serial ports: opening a port, reading, writing and
 * cancelling pending operations. Read and write take a NativeOverlapped by reference, the form
 * Win32 uses for overlapped operations. SetLastError lets callers fetch the Win32 error code with
 * Marshal.GetLastWin32Error after a false result.
 */
using Microsoft.Win32.SafeHandles;
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace customizerDriversLib.Interop.Windows.Win32
{
    /// <summary>
    /// File calls of kernel32.dll used on serial ports.
    /// </summary>
    static class Kernel32
    {
        /// <summary>
        /// CharSet.Unicode binds to CreateFileW, so port names pass as UTF-16.
        /// </summary>
        [DllImport("kernel32.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        internal static extern SafeFileHandle CreateFile(string lpFileName, uint dwDesiredAccess, uint dwShareMode,
            IntPtr lpSecurityAttributes, uint dwCreationDisposition, uint dwFlagsAndAttributes, IntPtr hTemplateFile);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool ReadFile(SafeFileHandle hFile, byte[] lpBuffer, uint nNumberOfBytesToRead,
            out uint lpNumberOfBytesRead, ref NativeOverlapped lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool WriteFile(SafeFileHandle hFile, byte[] lpBuffer, uint nNumberOfBytesToWrite,
            out uint lpNumberOfBytesWritten, ref NativeOverlapped lpOverlapped);

        [DllImport("kernel32.dll", SetLastError = true)]
        internal static extern bool CancelIo(SafeFileHandle hFile);
    }
}
