// Stand-in for NetSparkleUpdater.LogWriter (package NetSparkleUpdater, not served): the default log.

using System.Diagnostics;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater;

public class LogWriter : ILogger
{
    /// <summary>Writes a formatted message to the debug output; override to log elsewhere.</summary>
    public virtual void PrintMessage(string message, params object[] arguments) =>
        Debug.WriteLine("netsparkle: " + (arguments.Length > 0 ? string.Format(message, arguments) : message));
}
