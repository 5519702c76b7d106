/*
 * Describes one HTTP call by its method, body and URL fragment.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class SynchronizationRequest
    {
        public string HttpMethod { get; set; }
        public string Body { get; set; }
        public string UrlFragment { get; set; }

        /// <summary>
        /// The body is left out, so the text stays short, for example "POST - orders".
        /// </summary>
        public override string ToString()
        {
            return $"{HttpMethod} - {UrlFragment}";
        }
    }
}
