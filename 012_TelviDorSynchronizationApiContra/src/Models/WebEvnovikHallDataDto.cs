/*
 * Hall data bundle: halls, tables and hall layouts as lists of V2 DTOs, plus one global layout
 * setting object.
 */
using System.Collections.Generic;
using TelviDor.Synchronization.Api.Contracts.Models.V2;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class WebEvnovikHallDataDto
    {
        public IEnumerable<HallDto> Halls { get; set; }
        public IEnumerable<TableDto> Tables { get; set; }
        public IEnumerable<HallLayoutDto> HallLayouts { get; set; }
        public HallLayoutGlobalSettingDto HallLayoutGlobalSetting { get; set; }
    }
}
