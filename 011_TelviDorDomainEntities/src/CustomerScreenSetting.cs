using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// What the screen facing the customer shows.
    /// </summary>
    public class CustomerScreenSetting : BaseEntity
    {
        public string BackgroundPath { get; set; }
        public bool DisplayChange { get; set; }
        public bool DisplayDiscount { get; set; }
    }

    /// <summary>
    /// A picture or video shown on the customer screen for Duration seconds, in Priority order.
    /// </summary>
    public class CustomerScreenMedia : BaseEntity
    {
        public string Path { get; set; }
        public string Hash { get; set; }
        public MediaType MediaType { get; set; }
        public int Priority { get; set; }
        public int Duration { get; set; }
        public bool IsActive { get; set; }
    }
}
