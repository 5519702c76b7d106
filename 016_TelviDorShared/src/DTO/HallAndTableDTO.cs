/*
 * Describes a hall with its title, percent, priority and whether it has an active layout, together
 * with its TableModelDTO entries and a separate list of other layout elements.
 */
using TelviDor.Shared.Models;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class HallAndTableDTO
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public decimal Percent { get; set; }
        public bool HasActiveLayout { get; set; }
        public int Priority { get; set; }
        public IEnumerable<TableModelDTO> TableModels { get; set; }

        public IEnumerable<ElementPositionDto> OtherLayoutElements { get; set; }
    }
}
