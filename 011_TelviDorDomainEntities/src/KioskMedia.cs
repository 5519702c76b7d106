/*
 * A kiosk media entry: a file path and its hash, a Priority for ordering, a Duration and a
 * KioskMediaType.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities
{
    public class KioskMedia : BaseEntity
    {
        public string Hash { get; set; }
        public string Path { get; set; }
        public int Priority { get; set; }
        public int Duration { get; set; }

        public KioskMediaType MediaType { get; set; }
    }
}
