/*
 * Asks the backend to print a bar code by sending the request as JSON in a PUT.
 */
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using TelviDor.API.Interfaces;
using TelviDor.Shared.Request;
using Newtonsoft.Json;

namespace TelviDor.API.Services;

public class PrintApiService : IPrintApiService
{
    private readonly TelviDorHttpClient _client;

    public PrintApiService(TelviDorHttpClient client)
    {
        _client = client;
    }

    public async Task PrintBarCode(BarCodeRequest barCodeRequest)
    {
        var url = "print/bar-code";
        var httpContent = new StringContent(JsonConvert.SerializeObject(barCodeRequest), Encoding.UTF8, "application/json");
        // The response is dropped without any status check, so the caller learns nothing of a
        // failed print.
        await _client.PutAsync(url, httpContent);
    }
}
