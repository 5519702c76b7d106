/*
 * Table state message: IsBusy is derived from the message type, and the two builders create busy
 * and free messages without table data.
 */
using TelviDor.Shared.DTO;
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class TableMessage
    {
        [JsonProperty("table_id")]
        public int TableId { get; set; }
        
        [JsonProperty("table_message_type")]
        public TableMessageType TableMessageType { get; set; }
        
        /// <summary>
        /// Get-only, so Json.NET writes is_busy but ignores it when reading; only TableIsBusy and
        /// OrderCreatedAndTableBusy count as busy.
        /// </summary>
        [JsonProperty("is_busy")]
        public bool IsBusy => TableMessageType == TableMessageType.TableIsBusy || TableMessageType == TableMessageType.OrderCreatedAndTableBusy;
        
        public TableModelDTO? TableData { get; set; }

        /// <summary>
        /// Example: a busy table 5 gives "5-True".
        /// </summary>
        public override string ToString()
        {
            return $"{TableId}-{IsBusy}";
        }

        public static TableMessage BuildBusy(int tableId) => new()
        {
            TableId = tableId,
            TableMessageType = TableMessageType.TableIsBusy
        };
        
        public static TableMessage BuildFree(int tableId) => new()
        {
            TableId = tableId,
            TableMessageType = TableMessageType.TableIsFree
        };
    }
}
