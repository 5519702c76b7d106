/*
 * Pairs a table message with its connection id and terminal id.
 */
using TelviDor.Shared.Models;

namespace TelviDor.WebApi.Models
{
    public class ConnectionData
    {
        public TableMessage TableMessage { get; set; }

        public string ConnectionId { set; get; }

        public int TerminalId { get; set; }
    }
}
