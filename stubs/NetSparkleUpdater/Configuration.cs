// Stand-in for NetSparkleUpdater.Configuration (package NetSparkleUpdater, not served): the installed
// version and the user's update choices (skipped version, last check), kept in a small JSON file.

using System;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace NetSparkleUpdater;

/// <summary>
/// Unlike the library's abstract Configuration, which subclasses such as JSONConfiguration store,
/// this stub class is concrete and keeps its own JSON file.
/// </summary>
public class Configuration
{
    private readonly string _filePath;

    public Configuration(string? installedVersion = null, string? filePath = null)
    {
        var entry = Assembly.GetEntryAssembly()?.GetName();
        AssemblyName = entry?.Name ?? "application";
        InstalledVersion = installedVersion ?? entry?.Version?.ToString() ?? "0.0.0";
        _filePath = filePath ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData,
                                             Environment.SpecialFolderOption.Create),
                                             "NetSparkleUpdater", AssemblyName + ".json");
        try
        {
            if (File.Exists(_filePath) && JsonSerializer.Deserialize<Stored>(File.ReadAllText(_filePath)) is { } stored)
            {
                LastVersionSkipped = stored.LastVersionSkipped ?? string.Empty;
                LastCheckTime = stored.LastCheckTime;
            }
        }
        catch (Exception)
        {
            // an unreadable file counts as no choices made
        }
    }

    public string AssemblyName { get; }

    public string InstalledVersion { get; set; }

    public string LastVersionSkipped { get; private set; } = string.Empty;

    public DateTime LastCheckTime { get; private set; } = DateTime.MinValue;

    public void SetVersionToSkip(string version)
    {
        LastVersionSkipped = version ?? string.Empty;
        Save();
    }

    public void TouchCheckTime()
    {
        LastCheckTime = DateTime.Now;
        Save();
    }

    private void Save()
    {
        try
        {
            Directory.CreateDirectory(Path.GetDirectoryName(_filePath)!);
            File.WriteAllText(_filePath, JsonSerializer.Serialize(new Stored(LastVersionSkipped, LastCheckTime)));
        }
        catch (Exception)
        {
            // choices stay in memory for this run
        }
    }

    private sealed record Stored(string? LastVersionSkipped, DateTime LastCheckTime);
}
