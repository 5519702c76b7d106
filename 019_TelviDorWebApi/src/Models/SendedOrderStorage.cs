/*
 * Records a sent item by ArticulId and version, with the time it was sent.
 */
using System;

namespace TelviDor.WebApi.Models
{
    public class SendedOrderStorage
    {
        public SendedOrderStorage() { }

        public SendedOrderStorage(int articulId, int version, DateTime created)
        {
            this.ArticulId = articulId;
            this.Created = created;
            this.Version = version;
        }

        public int ArticulId { get; set; }

        public DateTime Created { get; set; }

        public int Version { get; set; }

        /// <summary>
        /// True once at least one minute has passed since Created, measured against local
        /// DateTime.Now, so Created must be local time too.
        /// </summary>
        public bool PassMoreThanTwoMinutes => (DateTime.Now - this.Created).TotalMinutes >= 1;
    }
}
