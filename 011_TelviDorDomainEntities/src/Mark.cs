using TelviDor.Domain.Entities.Common;
using System.Collections.Generic;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Marking codes that came with an income line: the item codes (Kiz) and the group package
    /// codes (Nomupak). Both lists are stored as JSON.
    /// </summary>
    public class Mark : BaseEntity
    {
        public int ProductType { get; set; }
        public IEnumerable<string> Kiz { get; set; }
        public IEnumerable<string> Nomupak { get; set; }
        public int IncomeItemId { get; set; }
        public IncomeItem IncomeItem { get; set; }
    }
}
