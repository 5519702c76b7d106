/*
 * Plain data entity holding two integer bounds, two flags, a group string and two enum settings,
 * with no logic or validation.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities
{
    public class OrderNumberProvider : BaseEntity
    {
        public int StartNumber { get; set; }
        public int EndNumber { get; set; }
        public bool SendTax { get; set; }
        public bool AlwaysOn { get; set; }
        /// <summary>
        /// Has no initializer, so it stays null until set.
        /// </summary>
        public string GroupNumber { get; set; }
        public OrderType OrderType { get; set; }
        public OrderNumberMode Mode { get; set; }
    }
}
