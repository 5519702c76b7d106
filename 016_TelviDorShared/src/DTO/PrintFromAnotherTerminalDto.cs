/*
 * Pairs an order id with a terminal id for printing an order from another terminal.
 */
namespace TelviDor.Shared.DTO
{
    public class PrintFromAnotherTerminalDto
    {
        public PrintFromAnotherTerminalDto(int orderId, int terminalId)
        {
            OrderId = orderId;
            TerminalId = terminalId;
        }
        public int OrderId { get; set; }
        public int TerminalId { get; set; }
    }
}
