using Licensing.Models;
using System;
using System.IO;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Threading;
using System.Threading.Tasks;

namespace Licensing;

/// <summary>
/// Interface to REST API service
/// </summary>
public static class ApiService
{
    private static HttpClient _client;

    internal static Uri Address => new(Environment.GetEnvironmentVariable("CUSTOMIZER_LICENSE_API") ?? "https://api.licensing.example/");

    /// <summary>
    /// Initializer for the <see cref="ApiService"/> class
    /// </summary>
    internal static void Initialize()
    {
        _client?.Dispose();
        _client = new HttpClient
        {
            BaseAddress = Address
        };
        _client.DefaultRequestHeaders.Accept.Clear();
        _client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));
    }

    /// <summary>
    /// Disposes the <see cref="HttpClient"/>
    /// </summary>
    internal static void Dispose()
    {
        _client?.Dispose();
        _client = null;
    }

    /// <inheritdoc cref="Get(string, CancellationToken)"/>
    public static Task<ApiDataModel> GetAsync(UserModel user) => Get(user.IdToken, CancellationToken.None);
    
    /// <inheritdoc cref="Get(string, CancellationToken)"/>
    public static Task<ApiDataModel> GetAsync(UserModel user, CancellationToken cancellationToken) =>
        Get(user.IdToken, cancellationToken);

    /// <summary>
    /// Makes a GET request to the REST API
    /// </summary>
    /// <param name="token">Access Token</param>
    /// <param name="cancellationToken">Cancellation Token</param>
    /// <returns><see cref="ApiDataModel"/> which is the response body of the REST method</returns>
    /// <exception cref="InvalidDataException"></exception>
    /// <exception cref="HttpRequestException"></exception>
    private static async Task<ApiDataModel> Get(string token, CancellationToken cancellationToken)
    {
        if (_client?.BaseAddress == null)
        {
            Initialize();
        }

        const string action = "dev/riq/test";

        var request = new HttpRequestMessage
        {
            Method = HttpMethod.Get,
            RequestUri = new Uri(_client.BaseAddress, action),
            Content = null
        };
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        
        using var response = await _client.SendAsync(request, cancellationToken);
        request.Dispose();
        if (response.IsSuccessStatusCode)
        {
            var dataModel = await response.Content.ReadFromJsonAsync<ApiDataModel>(cancellationToken: cancellationToken);
            response.Dispose();

            if (dataModel == null) throw new InvalidDataException();
            return dataModel;
        }

        response.Dispose();
        throw new HttpRequestException(response.ReasonPhrase, null, response.StatusCode);
    }
    
    /// <inheritdoc cref="LinkDevice(string, string, CancellationToken)"/>
    public static Task LinkDeviceAsync(UserModel user, string content, CancellationToken cancellationToken)
        => LinkDevice(user.IdToken, content, cancellationToken);
    
    /// <inheritdoc cref="LinkDevice(string, string, CancellationToken)"/>
    public static Task LinkDeviceAsync(UserModel user, string content) 
        => LinkDevice(user.IdToken, content, CancellationToken.None);

    /// <summary>
    /// Makes a POST request to the link device endpoint on the REST API
    /// </summary>
    /// <param name="token">Access Token</param>
    /// <param name="content">serialized device license request</param>
    /// <param name="cancellationToken">Cancellation Token</param>
    /// <exception cref="InvalidOperationException"></exception>
    /// <exception cref="HttpRequestException"></exception>
    private static async Task LinkDevice(string token, string content, CancellationToken cancellationToken)
    {
        if (_client?.BaseAddress == null)
        {
            Initialize();
        }

        const string action = "dev/riq/link-device";

        var request = new HttpRequestMessage
        {
            Method = HttpMethod.Post,
            RequestUri = new Uri(_client.BaseAddress, action),
            Content = new StringContent(content, Encoding.UTF8, "application/json")
        };
        request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", token);
        
        using var response = await _client.SendAsync(request, cancellationToken);
        request.Dispose();
        if (response.IsSuccessStatusCode)
        {
            response.Dispose();
            return;
        }

        response.Dispose();
        throw new HttpRequestException(response.ReasonPhrase, null, response.StatusCode);
    }
}
