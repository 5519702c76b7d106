/*
 * A unit of measure with a title, a system unit kind, and soft-delete and sync flags.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Domain.Entities
{
    public class UnitType : BaseEntity, INeedSync, IArticul
    {
        public SystemUnitType SystemUnitType { get; set; }

        /// <summary>
        /// Inside this class SystemUnitType.Kg binds to the enum member, not to the property of the
        /// same name, so this compares the stored kind with Kg.
        /// </summary>
        public bool IsKg { get => SystemUnitType == SystemUnitType.Kg; }

        public string Title { get; set; }
        public bool IsDeleted { get; set; }
        public bool NeedSync { get; set; }
        public int ArticulId { get; set; }
    }
}
