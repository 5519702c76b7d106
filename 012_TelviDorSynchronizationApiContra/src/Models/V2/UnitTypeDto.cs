using TelviDor.Domain.Enumerations;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    /// <summary>
    /// Unit of measure mapped to a system unit type.
    /// </summary>
    public class UnitTypeDto : IDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public bool IsDeleted { get; set; }
        public SystemUnitType SystemUnitType { get; set; }

        public string Url { get { return "unitType"; } }
    }
}
