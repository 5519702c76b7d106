/*
 * Posts a request object as JSON and parses the reply back into the same type, so one model serves
 * as both request and response. The raw reply text is logged before it is parsed.
 */
using TelviDor.Shared.Request;
using Newtonsoft.Json;
using System;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace TelviDor.Activation
{
    public class ActivatorService
    {
        public static async Task<T> TryActivateApplication<T>(string baseUri, string uri, T data)
        {
            using (var client = new HttpClient() { BaseAddress = new Uri(baseUri) })
            {
                var content = new StringContent(JsonConvert.SerializeObject(data), Encoding.UTF8, "application/json");
                var response = await client.PostAsync(uri, content);
                var dataContent = await response.Content.ReadAsStringAsync();

                Log(dataContent);
                return JsonConvert.DeserializeObject<T>(dataContent);
            }
        }

        public static void Log(string message)
        {
            // A StreamWriter opened with only a path resolves it against the current working
            // directory and overwrites the file, so only the latest reply is kept.
            using (var writer = new StreamWriter("file.txt"))
            {
                writer.WriteLine(message);
            }
        }
    }
}
