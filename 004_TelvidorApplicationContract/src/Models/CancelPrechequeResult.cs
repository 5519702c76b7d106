/*
 * Result of cancelling a precheque, holding an optional table id set by the constructor.
 */
namespace Telvidor.Application.Contract.Models
{
    public class CancelPrechequeResult
    {
        public CancelPrechequeResult(int? tableId)
        {
            TableId = tableId;
        }

        public int? TableId { get; set; }
    }
}
