/*
 * Gives a hall layout a Guid identity and double Height and Width. It has no Url because it
 * travels nested inside HallLayoutDto.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class HallLayoutSettingDto
    {
        public Guid SyncId { get; set; }
        public double Height { get; set; }
        public double Width { get; set; }
    }
}
