/*
 * Pairs guest ids with the order update to apply.
 */
using System.Collections.Generic;
using Newtonsoft.Json;
using TelviDor.Shared.JsonConfig;

namespace TelviDor.Shared.DTO
{
    public class SplitOrderBetweenGuestsRequest
    {
        public IEnumerable<int> Guests { get; set; }

        /// <summary>
        /// InterfaceConverter lets Json.NET fill this interface property with an UpdateOrderDto.
        /// </summary>
        [JsonConverter(typeof(InterfaceConverter<IOrderUpdateDto, UpdateOrderDto>))]
        public IOrderUpdateDto UpdateOrderDto { get; set; }
    }
}
