/*
 * Proxies address suggestions and geocoding from Yandex Maps to the API's clients, wrapping each
 * answer in the shared Result envelope. Both endpoints pass a URL-building callback to
 * ExecuteWithRetryAsync. That method takes an API key from the token pool, reports the key's
 * outcome back to the pool, and after a 429 or 403 tries once more with the next key. Suggest
 * centres its search on coordinates from the first VCRSetting row, which is kept in memory, and
 * caches each upstream answer for five minutes. Geocode results are not cached and are reduced to
 * one flat GeoResult built from the first match.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;
using Newtonsoft.Json;
using System;
using System.Globalization;
using System.Linq;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;
using IHttpClientFactory = System.Net.Http.IHttpClientFactory;

namespace TelviDor.WebApi.Controllers;

[Route("api/v1/[controller]")]
[ApiController]
public class MapController(
    IYandexTokenPool yandexTokenPool,
    IHttpClientFactory http,
    IMemoryCache cache,
    TelviDorDbContext dbContext,
    IConfiguration configuration) : BaseController
{
    private readonly IHttpClientFactory _http = http;

    private readonly IYandexTokenPool _pool = yandexTokenPool;

    private readonly IMemoryCache _cache = cache;
    private readonly TelviDorDbContext _dbContext = dbContext;

    // Yandex Maps addresses; the settings exist so another host can stand in for Yandex.
    private readonly string _suggestUrl = configuration["Yandex:SuggestUrl"] ?? "https://suggest-maps.yandex.ru/v1/suggest";
    private readonly string _geocodeUrl = configuration["Yandex:GeocodeUrl"] ?? "https://geocode-maps.yandex.ru/v1/";

    /// <summary>
    /// Sent as spn with every suggest request and also part of the suggest cache key, so changing
    /// it starts a fresh set of cache entries.
    /// </summary>
    public string Spn { get; set; } = "0.1,0.1";
    /// <summary>
    /// Fallback centre used when the stored setting lacks positive coordinates; Lat and Lon are
    /// sent to Yandex in lon,lat order.
    /// </summary>
    public float Lat { get; set; } = 39.6525f;
    public float Lon { get; set; } = 66.9558f;

    /// <summary>
    /// Выполняет запрос к Yandex Maps, повторяя его один раз со следующим токеном при исчерпании лимита.
    /// </summary>
    /// <param name="tokenType">Suggest или Geocode</param>
    /// <param name="buildUrl">Функция, строящая URL с подставленным токеном</param>
    /// <returns>Ответ и использованный токен или null, если свободных токенов нет</returns>
    private async Task<(HttpResponseMessage response, string usedToken)?> ExecuteWithRetryAsync(
            YandexMapTokenType tokenType,
            Func<string, string> buildUrl)
    {
        // A null token means the pool has nothing to hand out, and callers turn the null result
        // into a 429.
        var token = await _pool.GetTokenAsync(tokenType);
        if (token == null)
            return null;

        // The same client serves the first attempt and the retry. The URL is rebuilt for each
        // token because the key is embedded in the query string.
        var client = _http.CreateClient();
        var requestUrl = buildUrl(token);
        var response = await client.GetAsync(requestUrl);

        // Проверяем, исчерпан ли лимит (429 или 403)
        if (response.StatusCode == System.Net.HttpStatusCode.TooManyRequests
            || response.StatusCode == System.Net.HttpStatusCode.Forbidden)
        {
            // The key is marked as rate limited before the pool is asked again, which lets the
            // pool hand out another key. There is only one retry, so a second 429 or 403 goes back
            // to the caller as is.
            await _pool.ReportRateLimitedAsync(tokenType, token);
            // Пробуем следующий токен
            var nextToken = await _pool.GetTokenAsync(tokenType);
            if (nextToken == null)
                return null;

            requestUrl = buildUrl(nextToken);
            var retryResponse = await client.GetAsync(requestUrl);

            // A failed retry is returned without any report to the pool, so the caller sees the
            // upstream status.
            if (!retryResponse.IsSuccessStatusCode)
                return (retryResponse, nextToken);

            await _pool.ReportSuccessAsync(tokenType, nextToken);
            return (retryResponse, nextToken);
        }

        // Other failures, such as 400 or 500, are reported neither as success nor as rate limited;
        // the response goes back unchanged.
        if (response.IsSuccessStatusCode)
        {
            await _pool.ReportSuccessAsync(tokenType, token);
        }

        return (response, token);
    }

    [HttpGet("suggest")]
    public async Task<IActionResult> Suggest([FromQuery] string q)
    {
        // Получаем настройки ВЦР из БД/кэша
        var setting = _cache.Get<VCRSetting>("VCR_Setting");

        // On a cache miss the first VCRSetting row is read and stored with no time limit. If the
        // table is empty, null is stored, and it reads back as null, so the database is queried
        // again on the next call.
        if (setting == null)
        {
            setting = await _dbContext.VCRSettings.FirstOrDefaultAsync();

            var cacheEntryOptions = new MemoryCacheEntryOptions()
                .SetSlidingExpiration(TimeSpan.MaxValue);

            _cache.Set("VCR_Setting", setting, cacheEntryOptions);
        }

        var lat = this.Lat;
        var lon = this.Lon;

        // Both coordinates must be above zero to replace the defaults; a zero, negative or missing
        // value keeps both default coordinates.
        if (setting != null && setting.Latitude > 0 && setting.Longitude > 0)
        {
            lat = setting.Latitude;
            lon = setting.Longitude;
        }

        // Invariant culture keeps a dot as the decimal separator, and longitude comes first, e.g.
        // "66.9558,39.6525" for the defaults.
        var ll = lon.ToString(CultureInfo.InvariantCulture) + "," + lat.ToString(CultureInfo.InvariantCulture);

        // Кэшируем ответ ApiSuggest по ключу запроса, чтобы экономить лимиты
        var cacheKey = $"ya:suggest:ru_RU:{ll}:{Spn}:8:{q}";
        // The key repeats every parameter that shapes the request: language, centre, span, result
        // count 8 and the text. For example, q "abc" with the defaults gives
        // "ya:suggest:ru_RU:66.9558,39.6525:0.1,0.1:8:abc".
        var cached = _cache.Get<MapSuggestDto>(cacheKey);

        if (cached != null)
            return Ok(Result<MapSuggestDto>.CreateSuccess(cached));

        // The lambda runs once for each token tried; every variable value is escaped, while lang,
        // results and attrs are fixed.
        var result = await ExecuteWithRetryAsync(YandexMapTokenType.Suggest, token =>
            _suggestUrl +
            $"?apikey={Uri.EscapeDataString(token)}" +
            $"&text={Uri.EscapeDataString(q)}" +
            $"&ll={Uri.EscapeDataString(ll)}" +
            $"&spn={Uri.EscapeDataString(Spn)}" +
            $"&lang=ru_RU&results=8&attrs=uri");

        // Null means no key was available, either at the start or after a rate-limited first
        // attempt.
        if (result == null)
            return StatusCode(429, Result.CreateFail("Лимит запросов к картам исчерпан"));

        var response = result.Value.response;
        // Upstream errors keep their status code and raw body, so a client can see a 403 or 429
        // that came from Yandex.
        if (!response.IsSuccessStatusCode)
        {
            var code = (int)response.StatusCode;
            var errContent = await response.Content.ReadAsStringAsync();
            return StatusCode(code, Result.CreateFail(errContent));
        }

        var json = await response.Content.ReadAsStringAsync();
        // The body is deserialized with Newtonsoft, and only successful responses are cached, for
        // five minutes from now regardless of later reads.
        var suggest = JsonConvert.DeserializeObject<MapSuggestDto>(json);

        // Кэшируем на 5 минут
        _cache.Set(cacheKey, suggest, TimeSpan.FromMinutes(5));

        return Ok(Result<MapSuggestDto>.CreateSuccess(suggest));
    }

    [HttpGet("geocode")]
    public async Task<IActionResult> GeocodeNormalized([FromQuery] string q, [FromQuery] string? uri, [FromQuery] string lang = "ru_RU")
    {
        // A non-blank uri wins over q and asks Yandex to resolve that object by uri; otherwise q
        // is sent as free text. A null lang is sent as an empty value.
        var result = await ExecuteWithRetryAsync(YandexMapTokenType.Geocode, token =>
            !string.IsNullOrWhiteSpace(uri)
                ? $"{_geocodeUrl}?apikey={Uri.EscapeDataString(token)}&uri={Uri.EscapeDataString(uri)}&lang={Uri.EscapeDataString(lang ?? string.Empty)}&format=json"
                : $"{_geocodeUrl}?apikey={Uri.EscapeDataString(token)}&geocode={Uri.EscapeDataString(q)}&lang={Uri.EscapeDataString(lang ?? string.Empty)}&format=json");

        if (result == null)
            return StatusCode(429, Result.CreateFail("Лимит запросов к картам исчерпан"));

        var response = result.Value.response;
        if (!response.IsSuccessStatusCode)
        {
            var code = (int)response.StatusCode;
            var errContent = await response.Content.ReadAsStringAsync();
            return StatusCode(code, Result.CreateFail(errContent));
        }

        var responseContent = await response.Content.ReadAsStringAsync();
        // The JsonDocument is disposed when the method ends, so every value read from it is copied
        // into strings or numbers before returning.
        using var doc = JsonDocument.Parse(responseContent);

        // GetProperty throws when a property is missing, so a reply without this path ends in an
        // exception rather than a Result failure.
        var featureMember = doc.RootElement
                .GetProperty("response")
                .GetProperty("GeoObjectCollection")
                .GetProperty("featureMember");

        if (featureMember.GetArrayLength() == 0)
        {
            return NotFound(Result.CreateFail("Адрес не найден"));
        }

        // Only the first match is used, in the order Yandex lists them.
        var geoObject = featureMember[0].GetProperty("GeoObject");

        // Координаты
        var posString = geoObject
            .GetProperty("Point")
            .GetProperty("pos")
            .GetString();

        // pos holds longitude then latitude, separated by a space; "66.9558 39.6525" gives lon
        // 66.9558 and lat 39.6525.
        var posParts = posString.Split(' ');
        var lon = double.Parse(posParts[0], CultureInfo.InvariantCulture);
        var lat = double.Parse(posParts[1], CultureInfo.InvariantCulture);

        var name = geoObject.GetProperty("name").GetString();
        // description is optional, unlike name and precision, which must be present.
        var description = geoObject.TryGetProperty("description", out var desc) ? desc.GetString() : null;

        var precision = geoObject
            .GetProperty("metaDataProperty")
            .GetProperty("GeocoderMetaData")
            .GetProperty("precision")
            .GetString();

        // Если есть boundedBy – берём углы рамки
        double[] lowerCorner = null;
        double[] upperCorner = null;
        // The corners are parsed the same way as pos, giving [lon, lat] arrays. They stay null
        // when the object has no Envelope.
        if (geoObject.TryGetProperty("boundedBy", out var boundedBy) &&
            boundedBy.TryGetProperty("Envelope", out var envelope))
        {
            lowerCorner = envelope.GetProperty("lowerCorner").GetString()
                                  .Split(' ')
                                  .Select(s => double.Parse(s, CultureInfo.InvariantCulture))
                                  .ToArray();

            upperCorner = envelope.GetProperty("upperCorner").GetString()
                                  .Split(' ')
                                  .Select(s => double.Parse(s, CultureInfo.InvariantCulture))
                                  .ToArray();
        }

        // GeoResult takes longitude before latitude, matching the order Yandex uses.
        return Ok(Result<GeoResult>.CreateSuccess(new GeoResult(
            lon,
            lat,
            name,
            description,
            precision,
            lowerCorner,
            upperCorner
        )));
    }
}
