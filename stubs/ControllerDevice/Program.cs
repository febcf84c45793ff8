// Stands in for a controller (an engine controller of one product and firmware version) attached over USB serial:
// no controller is attached to these machines, so this program plays one on a pseudo-terminal. The host opens the
// printed /dev/pts/N as its serial port (with ptyshim.so in LD_PRELOAD, see ptyshim.c). On "enter DFU" (cmd 152)
// the controller leaves the serial port and shows up in the DFU folder, where stubs/STM32CubeProgrammer finds it.
using System.Text.Json;

namespace ControllerDevice;

public static class Program
{
    public static int Main(string[] args)
    {
        Options options;
        try
        {
            options = Options.Parse(args);
        }
        catch (ArgumentException e)
        {
            Console.Error.WriteLine(e.Message);
            return 2;
        }

        var controller = new Controller(options);
        using var pty = new PseudoTerminal();
        if (options.PortFile != null)
            File.WriteAllText(options.PortFile, pty.SlavePath);
        Console.WriteLine(pty.SlavePath);
        Link(options, pty.SlavePath);
        Console.WriteLine($"{options.Product} {options.FirmwareText}, USB {options.UsbVersion}, serial {options.Serial}");

        var gate = new object();
        var buffer = new byte[4096];
        while (true)
        {
            var n = pty.Read(buffer);
            if (n <= 0)
            {
                Thread.Sleep(50);
                continue;
            }
            lock (gate)
            {
                if (controller.DfuRequested)
                    continue;
                foreach (var reply in controller.Receive(buffer[..n]))
                    pty.Write(reply);
                if (controller.DfuRequested)
                    Task.Run(() => RunDfu(controller, options, gate, pty.SlavePath));
            }
        }
    }

    /// <summary>
    /// DFU mode: the flash goes to &lt;serial&gt;.flash and &lt;serial&gt;.dfu describes the device to the DFU API
    /// stand-in, which removes it when told to execute the application. The controller then starts from the flash.
    /// </summary>
    private static void RunDfu(Controller controller, Options options, object gate, string port)
    {
        Link(options, null);
        Directory.CreateDirectory(options.DfuDir);
        var flashFile = Path.Combine(options.DfuDir, options.Serial + ".flash");
        var descriptor = Path.Combine(options.DfuDir, options.Serial + ".dfu");
        controller.Flash.Save(flashFile);
        File.WriteAllText(descriptor + ".tmp", JsonSerializer.Serialize(new
        {
            UsbIndex = "USB-" + options.Serial,
            ProductId = 0xDF11,
            BcdDevice = 0x0200,
            SerialNumber = options.Serial,
            FlashBase = Flash.Base,
            FlashFile = Path.GetFileName(flashFile),
            Platform = (int)options.Platform
        }));
        File.Move(descriptor + ".tmp", descriptor, true);
        Console.WriteLine("DFU mode");

        while (File.Exists(descriptor))
            Thread.Sleep(50);

        lock (gate)
        {
            controller.Flash.Load(flashFile);
            controller.Restart();
        }
        // the port comes back once the host has found the restarted controller (it looks every second)
        Thread.Sleep(2000);
        Link(options, port);
        Console.WriteLine("Application started");
    }

    /// <summary>Makes the port link point at the port, or removes it (port null).</summary>
    private static void Link(Options options, string? port)
    {
        if (options.PortLink == null)
            return;
        File.Delete(options.PortLink);
        if (port != null)
            File.CreateSymbolicLink(options.PortLink, port);
    }
}
