/*
 * Customer record with full name, phone and creation time, each bound to a JSON key by its
 * attribute.
 */
using Newtonsoft.Json;
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class CustomerSync : SyncBase
    {
        [JsonProperty("fio")]
        public string FIO { get; set; }
        [JsonProperty("phone")]
        public string PhoneNumber { get; set; }
        [JsonProperty("created")]
        public DateTime Created { get; set; }
    }
}
