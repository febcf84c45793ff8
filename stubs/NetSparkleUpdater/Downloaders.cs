// Stand-in for NetSparkleUpdater.Downloaders (package NetSparkleUpdater, not served): HttpClient
// downloads of the appcast and of update files (file:// URLs are read from disk).

using System;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using NetSparkleUpdater.Interfaces;

namespace NetSparkleUpdater.Downloaders;

public class WebRequestAppCastDataDownloader : IAppCastDataDownloader
{
    protected readonly ILogger? _logger;

    public WebRequestAppCastDataDownloader(ILogger? logger = null) => _logger = logger;

    public async Task<string> DownloadAndGetAppCastDataAsync(string url, CancellationToken cancellationToken = default)
    {
        _logger?.PrintMessage("Downloading app cast data from {0}", url);
        var uri = new Uri(url);
        if (uri.IsFile)
            return await File.ReadAllTextAsync(uri.LocalPath, cancellationToken);
        using var client = CreateHttpClient();
        return await client.GetStringAsync(uri, cancellationToken);
    }

    protected virtual HttpClient CreateHttpClient() => new();

    protected virtual HttpClient CreateHttpClient(HttpClientHandler handler) => new(handler);
}

public class WebClientFileDownloader : IUpdateDownloader
{
    protected readonly ILogger? _logger;

    public WebClientFileDownloader(ILogger? logger = null) => _logger = logger;

    public async Task DownloadFileAsync(string url, string downloadFilePath, CancellationToken cancellationToken = default)
    {
        _logger?.PrintMessage("Downloading {0} to {1}", url, downloadFilePath);
        var uri = new Uri(url);
        if (uri.IsFile)
        {
            File.Copy(uri.LocalPath, downloadFilePath, true);
            return;
        }
        using var client = CreateHttpClient();
        using var response = await client.GetAsync(uri, HttpCompletionOption.ResponseHeadersRead, cancellationToken);
        response.EnsureSuccessStatusCode();
        await using var target = File.Create(downloadFilePath);
        await response.Content.CopyToAsync(target, cancellationToken);
    }

    protected virtual HttpClient CreateHttpClient() => new();

    protected virtual HttpClient CreateHttpClient(HttpClientHandler handler) => new(handler);
}
