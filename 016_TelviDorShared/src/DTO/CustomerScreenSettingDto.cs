/*
 * Describes the customer screen: a background path, flags for displaying change and discount, and
 * media items, each with a path, type, priority, duration, hash and active flag. The Update
 * classes carry the same flags, the ids of media to remove, and media entries that add a format, a
 * changed flag and raw image bytes to the read shape.
 */
using System.Collections.Generic;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class CustomerScreenSettingDto
    {
        public int Id { get; set; }
        public string BackgroundPath { get; set; }
        public bool DisplayChange { get; set; }
        public bool DisplayDiscount { get; set; }

        public IEnumerable<CustomerScreenMediaDto> MediaList { get; set; }
    }

    public class CustomerScreenMediaDto
    {
        public int Id { get; set; }
        public string Path { get; set; }
        public MediaType MediaType { get; set; }
        public int Priority { get; set; }
        public int Duration { get; set; }
        public string Hash { get; set; }
        public bool IsActive { get; set; }
    }

    public class UpdateCustomerScreenSettingDto
    {
        public int Id { get; set; }
        public bool DisplayChange { get; set; }
        public bool DisplayDiscount { get; set; }
        public IEnumerable<int> RemovedMedialListId { get; set; }
        public IEnumerable<UpdateCustomerScreenMediaDto> MediaList { get; set; }
    }

    public class UpdateCustomerScreenMediaDto : CustomerScreenMediaDto
    {
        public string Format { get; set; }
        public bool ImageChanged { get; set; }
        public byte[] Image { get; set; }
    }
}
