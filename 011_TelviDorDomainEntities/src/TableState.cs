/*
 * Entity recording whether one table model is busy, linked by id and navigation.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class TableState : BaseEntity
    {
        public bool IsTableBussy { get; set; }

        public int TableModelId { get; set; }
        public TableModel TableModel { get; set; }
    }
}
