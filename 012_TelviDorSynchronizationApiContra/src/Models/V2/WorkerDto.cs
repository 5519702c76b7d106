/*
 * Describes a staff member: name, codes, percent, phone, image bytes and hash, WorkerType, and a
 * list of permission strings.
 */
using TelviDor.Domain.Entities;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class WorkerDto : IDto
    {
        public int Id { get; set; }

        public string Name { get; set; }

        public string Code { get; set; }

        public int Percent { get; set; }

        public string PhoneNumber { get; set; }

        public string SwipeCode { get; set; }

        public bool IsDeleted { get; set; }

        public byte[] ImageBytes { get; set; }

        public string ImageHash { get; set; }

        public WorkerType WorkerType { get; set; }

        /// <summary>
        /// Newtonsoft's JsonIgnore keeps Url out of Newtonsoft.Json output. System.Text.Json does
        /// not read this attribute, so it would still write Url.
        /// </summary>
        [JsonIgnore]
        public string Url
        {
            get
            {
                return "worker";
            }
        }

        public IEnumerable<string> Permissions { get; set; }
    }
}
