using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities.Loyalty
{
    /// <summary>
    /// Whether the Tilla loyalty programme is used. The company is identified by the INN of the
    /// fiscal register settings.
    /// </summary>
    public class TillaSetting : BaseEntity
    {
        public bool IsEnabled { get; set; }
    }
}
