/*
 * Queued change for sync: an HTTP method, a URL and a JSON body, with a sent flag, the time it was
 * created, the time it was sent and a line number.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.Common;
using System;
using System.Linq;

namespace TelviDor.Domain.Entities
{
    public class SynchronizationChangedModel : BaseEntity
    {
        public string HttpMethod { get; set; }
        public string Url { get; set; }
        public string JsonModel { get; set; }
        public bool Sended { get; set; }
        public int CreatedOnLineNumber { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? SendedAt { get; set; }

        /// <summary>
        /// Returns the first segment of Url split on '/': orders/5 gives orders, a leading slash
        /// gives an empty string, and a null or blank Url gives null.
        /// </summary>
        public string UrlName
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(Url))
                    return Url.Split(new char[] { '/' })?.FirstOrDefault();

                return null;
            }
        }

        /// <summary>
        /// Falls back to an empty string when Url is null.
        /// </summary>
        public override string ToString()
        {
            return Url ?? "";
        }
    }
}
