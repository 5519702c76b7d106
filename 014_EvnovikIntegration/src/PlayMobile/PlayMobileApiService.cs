/*
 * Posts a whole SMS batch as JSON with Basic authentication and maps the outcome to a
 * PlayMobileResponse. Each call builds its client from the passed config. A blank BaseUrl throws;
 * any other failure comes back with IsSuccess false and a message rather than an exception. That
 * covers any non-200 status, a thrown error and a cancelled token.
 */
using System;
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using Evnovik.Integration.PlayMobile.Models;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace Evnovik.Integration.PlayMobile;

using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;

public class PlayMobileApiService : IPlayMobileApiService
{
    private readonly IHttpClientFactory _httpClientFactory;
    private readonly ILogger<PlayMobileApiService> _logger;

    public PlayMobileApiService(IHttpClientFactory httpClientFactory, ILogger<PlayMobileApiService> logger)
    {
        _httpClientFactory = httpClientFactory;
        _logger = logger;
    }

    public async Task<PlayMobileResponse> SendSmsAsync(
        PlayMobileConfig playMobileConfig,
        SmsMessagesDto smsMessagesDto,
        CancellationToken cancellationToken)
    {
        // This check sits outside the try block, so it is the one failure that reaches the caller
        // as an exception.
        if (string.IsNullOrWhiteSpace(playMobileConfig.BaseUrl))
        {
            throw new ArgumentNullException("playMobileConfig.BaseUrl is null");
        }

        try
        {
            var httpClient = _httpClientFactory.CreateClient();
            httpClient.BaseAddress = new Uri(playMobileConfig.BaseUrl);

            // For example, login "a" and password "b" give "a:b", which Base64-encodes to "YTpi".
            var credentials = $"{playMobileConfig.Login}:{playMobileConfig.Password}";
            var encodedCredentials = Convert.ToBase64String(Encoding.ASCII.GetBytes(credentials));
            httpClient.DefaultRequestHeaders.Clear();
            httpClient.DefaultRequestHeaders.Authorization = new AuthenticationHeaderValue("Basic", encodedCredentials);

            var jsonContent = new StringContent(
                JsonConvert.SerializeObject(smsMessagesDto),
                Encoding.UTF8,
                "application/json");

            // An empty relative URI sends the POST to BaseAddress itself.
            var response = await httpClient.PostAsync(string.Empty, jsonContent, cancellationToken);

            // The 400 response body is only logged here; control then falls through to the failure
            // branch below.
            if (response.StatusCode == HttpStatusCode.BadRequest)
            {
                var content = await response.Content.ReadAsStringAsync();
                _logger.LogWarning("Не удалось отправить смс причина: {Content}", content);
            }

            // Only 200 counts as success; a 201 or 204 also returns a failure carrying the reason
            // phrase.
            if (response.StatusCode != HttpStatusCode.OK)
            {
                return new PlayMobileResponse
                {
                    IsSuccess = false,
                    ErrorMessage = response.ReasonPhrase,
                };
            }

            return PlayMobileResponse.Success;
        }
        catch (Exception exception)
        {
            // Cancellation lands here too, so a cancelled send returns a failure instead of
            // throwing.
            return new PlayMobileResponse
            {
                IsSuccess = false,
                ErrorMessage = exception.Message,
            };
        }
    }
}
