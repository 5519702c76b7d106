/*
 * Plain holder pairing a URL and an HTTP method with a JSON body.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class MappedModel
    {
        public string Url { get; set; }
        public string HttpMethod { get; set; }
        public string Json { get; set; }
    }
}
