/*
 * Defines two downloader subclasses, one for update packages and one for app cast data. Each
 * overrides both HttpClient factory methods to add a fixed User-Agent header to the client the
 * base class builds. The base class still creates and configures the client; the overrides only
 * add the header before returning it.
 */
using System.Net.Http;
using NetSparkleUpdater.Downloaders;
using NetSparkleUpdater.Interfaces;

namespace Customizer.Services;

/// <summary>
/// Custom downloader using the <see cref="HttpClient"/> with a user-agent for updating the application.
/// </summary>
internal class CustomUpdateDownloader : WebClientFileDownloader
{
    public CustomUpdateDownloader(ILogger logger) : base(logger)
    {

    }

    protected override HttpClient CreateHttpClient()
    {
        var httpClient = base.CreateHttpClient();
        // TryAddWithoutValidation skips header format checks and returns false instead of throwing
        // when it cannot add the value. That result is ignored here.
        httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Customizer");
        return httpClient;
    }

    /// <summary>
    /// Overriding both overloads means a client built through either one carries the header.
    /// </summary>
    protected override HttpClient CreateHttpClient(HttpClientHandler handler)
    {
        var httpClient = base.CreateHttpClient(handler);
        httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Customizer");
        return httpClient;
    }
}

/// <summary>
/// Custom downloader using the <see cref="HttpClient"/> with a user-agent to download app cast items.
/// </summary>
internal class CustomWebRequestAppCastDataDownloader : WebRequestAppCastDataDownloader
{
    public CustomWebRequestAppCastDataDownloader(ILogger logger) : base(logger)
    {

    }

    protected override HttpClient CreateHttpClient()
    {
        var httpClient = base.CreateHttpClient();
        httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Customizer");
        return httpClient;
    }
    protected override HttpClient CreateHttpClient(HttpClientHandler handler)
    {
        var httpClient = base.CreateHttpClient(handler);
        httpClient.DefaultRequestHeaders.TryAddWithoutValidation("User-Agent", "Customizer");
        return httpClient;
    }
}
