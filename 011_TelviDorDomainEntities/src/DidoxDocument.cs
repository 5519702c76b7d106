using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// The electronic invoice an income was taken from.
    /// </summary>
    public class DidoxDocument : BaseEntity, IArticul
    {
        public string DidoxId { get; set; }
        public string Name { get; set; }
        public bool HasMarking { get; set; }
        public int IncomeId { get; set; }
        public Income Income { get; set; }
        public int ArticulId { get; set; }
    }
}
