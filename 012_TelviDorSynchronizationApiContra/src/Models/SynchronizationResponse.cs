/*
 * Outcome of an HTTP call: an optional status code, a success flag, content and an articul id.
 */
using System.Net;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class SynchronizationResponse
    {
        /// <summary>
        /// Each access builds a new instance with IsSuccess false and a null status code.
        /// </summary>
        public static SynchronizationResponse Error => new SynchronizationResponse();
        
        public HttpStatusCode? StatusCode { get; set; }
        
        public bool IsSuccess { get; set; }

        public string Content { get; set; }

        public int ArticulId { get; set; }
    }
}
