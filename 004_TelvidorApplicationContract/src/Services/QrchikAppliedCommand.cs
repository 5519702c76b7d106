/*
 * Outcome of a Qrchik operation: the order id and an optional table id.
 */
namespace Telvidor.Application.Contract.Services
{
    public class QrchikAppliedCommand
    {
        public int OrderId { get; set; }
        public int? TableId { get; set; }
    }
}
