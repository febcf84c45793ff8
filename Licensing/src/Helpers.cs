using Licensing.Models;
using System;
using System.IO;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

namespace Licensing;

/// <summary>
/// The signed in user and the licence data of this machine, kept between runs in a cache file in the
/// user's application data (folder: CUSTOMIZER_ACCOUNT_DIR, else &lt;application data&gt;/Customizer).
/// </summary>
public static class Helpers
{
    private sealed class CacheModel
    {
        public UserModel User { get; set; }
        public SystemModel System { get; set; }
    }

    static Helpers() => LoadData();

    /// <summary>
    /// Gets the user pool client of the software
    /// </summary>
    public static Cognito Cognito { get; } = new("us-east-1", "us-east-1_Customizer", "customizer-desktop", "customizer");

    /// <summary>
    /// Gets or sets the signed in user, or null
    /// </summary>
    public static UserModel ActiveUserModel { get; set; }

    /// <summary>
    /// Gets the licence data and time tracking of this machine
    /// </summary>
    public static SystemModel ActiveSystemModel { get; private set; }

    private static string CacheFile => Path.Combine(
        Environment.GetEnvironmentVariable("CUSTOMIZER_ACCOUNT_DIR")
        ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Customizer"),
        "account.json");

    /// <summary>
    /// Reads the user and licence data saved by the last run
    /// </summary>
    internal static void LoadData()
    {
        CacheModel cache = null;
        try
        {
            cache = File.Exists(CacheFile) ? JsonSerializer.Deserialize<CacheModel>(File.ReadAllText(CacheFile)) : null;
        }
        catch (JsonException)
        {
        }

        ActiveUserModel = cache?.User;
        ActiveSystemModel = cache?.System ?? new SystemModel();
    }

    /// <summary>
    /// Saves the user and licence data for the next run, or removes them when <paramref name="clear"/> is set
    /// </summary>
    public static async Task SaveData(bool clear = false)
    {
        if (clear)
        {
            if (File.Exists(CacheFile)) File.Delete(CacheFile);
            return;
        }

        Directory.CreateDirectory(Path.GetDirectoryName(CacheFile)!);
        await File.WriteAllTextAsync(CacheFile, JsonSerializer.Serialize(new CacheModel { User = ActiveUserModel, System = ActiveSystemModel }));
    }

    /// <summary>
    /// Drops the licence data, in memory and on disk
    /// </summary>
    public static void CleanCache()
    {
        ActiveSystemModel = new SystemModel();
        if (File.Exists(CacheFile)) File.Delete(CacheFile);
    }

    /// <summary>
    /// Forgets the signed in user
    /// </summary>
    public static void ForgetCurrentUser() => ActiveUserModel = null;

    /// <summary>
    /// Gets the UTC time (epoch seconds) from the Date of the REST API's answer, or this machine's when the API can't be reached
    /// </summary>
    public static async Task<long> GetNetworkUTCEpochTime()
    {
        try
        {
            using var client = new HttpClient { Timeout = TimeSpan.FromSeconds(5) };
            using var response = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, ApiService.Address));
            if (response.Headers.Date is { } date)
            {
                return date.ToUnixTimeSeconds();
            }
        }
        catch (Exception e) when (e is HttpRequestException or TaskCanceledException)
        {
        }

        return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
    }

    /// <summary>
    /// Releases the REST API client
    /// </summary>
    public static void Dispose() => ApiService.Dispose();
}
