// Stands in for a controller's USB serial port: a pseudo-terminal whose slave side the host opens as a serial port.
using System.Runtime.InteropServices;

namespace ControllerDevice;

/// <summary>
/// The master side of a pseudo-terminal in raw mode. The controller reads the host's bytes from it and writes its replies.
/// </summary>
internal sealed class PseudoTerminal : IDisposable
{
    private const int O_RDWR = 2;
    private const int O_NOCTTY = 0x100;
    private const int TCSANOW = 0;

    private readonly int _master;
    private readonly int _slave;

    public PseudoTerminal()
    {
        _master = posix_openpt(O_RDWR | O_NOCTTY);
        if (_master < 0 || grantpt(_master) != 0 || unlockpt(_master) != 0)
            throw new IOException($"No pseudo-terminal: errno {Marshal.GetLastPInvokeError()}");
        SlavePath = Marshal.PtrToStringAnsi(ptsname(_master))!;

        var termios = new byte[256];
        if (tcgetattr(_master, termios) != 0)
            throw new IOException($"tcgetattr: errno {Marshal.GetLastPInvokeError()}");
        cfmakeraw(termios);
        tcsetattr(_master, TCSANOW, termios);

        // Holding the slave open keeps reads on the master waiting (not failing) while the host has the port closed.
        _slave = open(SlavePath, O_RDWR | O_NOCTTY);
    }

    /// <summary>The path the host opens as its serial port (/dev/pts/N).</summary>
    public string SlavePath { get; }

    public int Read(byte[] buffer)
    {
        while (true)
        {
            var n = read(_master, buffer, buffer.Length);
            if (n >= 0 || Marshal.GetLastPInvokeError() != 4 /* EINTR */)
                return (int)n;
        }
    }

    public void Write(byte[] data)
    {
        var done = 0;
        while (done < data.Length)
        {
            var n = write(_master, data[done..], data.Length - done);
            if (n < 0)
                throw new IOException($"write: errno {Marshal.GetLastPInvokeError()}");
            done += (int)n;
        }
    }

    public void Dispose()
    {
        close(_slave);
        close(_master);
    }

    [DllImport("libc", SetLastError = true)] private static extern int posix_openpt(int flags);
    [DllImport("libc", SetLastError = true)] private static extern int grantpt(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int unlockpt(int fd);
    [DllImport("libc", SetLastError = true)] private static extern IntPtr ptsname(int fd);
    [DllImport("libc", SetLastError = true)] private static extern int tcgetattr(int fd, byte[] termios);
    [DllImport("libc", SetLastError = true)] private static extern void cfmakeraw(byte[] termios);
    [DllImport("libc", SetLastError = true)] private static extern int tcsetattr(int fd, int action, byte[] termios);
    [DllImport("libc", SetLastError = true)] private static extern int open(string path, int flags);
    [DllImport("libc", SetLastError = true)] private static extern nint read(int fd, byte[] buffer, nint count);
    [DllImport("libc", SetLastError = true)] private static extern nint write(int fd, byte[] buffer, nint count);
    [DllImport("libc", SetLastError = true)] private static extern int close(int fd);
}
