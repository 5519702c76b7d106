/*
 * Reads and updates printer settings on the backend, either one per order type or all at once,
 * through the shared TelviDorHttpClient.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;

namespace TelviDor.API.Services;

public class PrinterSettingApiService : IPrinterSettingApiService
{
    private readonly TelviDorHttpClient _httpClient;

    public PrinterSettingApiService(TelviDorHttpClient httpClient)
    {
        _httpClient = httpClient;
    }

    public async Task<PrinterSetting> GetPrinterSetting(OrderType orderType)
    {
        // orderType goes into the path in its string form, so the segment is whatever its ToString
        // yields.
        var Url = $"printersetting/{orderType}";
        return await _httpClient.GetAsync<PrinterSetting>(Url);
    }

    public async Task<List<PrinterSetting>> GetPrinterSettings()
    {
        var Url = $"printersetting/";
        return await _httpClient.GetAsync<List<PrinterSetting>>(Url);
    }

    public async Task<Result<PrinterSetting>> UpdatePrinterSetting(PrinterSettingDTO printerSettingDTO)
    {
        var Url = $"printersetting/";
        var httpContent = new StringContent(JsonConvert.SerializeObject(printerSettingDTO), Encoding.UTF8, "application/json");
        var response = await _httpClient.PutAsync(Url, httpContent);
        // The Result is deserialized from the body whatever the status code, so a server error
        // reaches the caller only as whatever that body holds.
        return JsonConvert.DeserializeObject<Result<PrinterSetting>>(await response.Content.ReadAsStringAsync());
    }
}
