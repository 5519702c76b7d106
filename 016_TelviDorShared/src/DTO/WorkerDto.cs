/*
 * Carries a worker's full editable data: identity, codes, car details, percent, phone, type and
 * permission names. It also holds optional image bytes with an image name and a flag telling
 * whether the image changed.
 */
using TelviDor.Domain.Entities;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class WorkerDto
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string SwipeCardCode { get; set; }
        public string CarPlate { get; set; }
        public string CarTitle { get; set; }
        public int Percent { get; set; }
        public string PhoneNumber { get; set; }
        public WorkerType WorkerType { get; set; }
        public IEnumerable<string> Permissions { get; set; }

        public byte[] ImageBytes { get; set; }
        public bool ImageChanged { get; set; }
        public string ImageName { get; set; }
    }
}
