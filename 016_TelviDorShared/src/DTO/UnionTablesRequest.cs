/*
 * Request to join tables: an order update, the main table and the tables to join.
 */
using TelviDor.Shared.JsonConfig;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class UnionTablesRequest
    {
        /// <summary>
        /// The property is typed as an interface, so Json.NET needs this converter, which names
        /// UpdateOrderDto as the concrete type.
        /// </summary>
        [JsonConverter(typeof(InterfaceConverter<IOrderUpdateDto, UpdateOrderDto>))]
        public IOrderUpdateDto UpdateOrderDto { get; set; }
        public int TableId { get; set; }
        public IEnumerable<int> WithTablesIdList { get; set; }
    }
}
