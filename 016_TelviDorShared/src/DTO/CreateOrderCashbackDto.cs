/*
 * Extends the order payload with a cashback token and amount to apply.
 */
using TelviDor.Shared.Models;

namespace TelviDor.Shared.DTO;
    
public class CreateOrderCashbackDto : OrderDTO
{
    public CashbackAndToken CashbackAndToken { get; set; }
}
