/*
 * Filter for not-ready orders: flags pick order kinds, LastNDays bounds how far back.
 */
namespace TelviDor.Shared.Models;

public class GetNotReadyOrder
{
    public bool GetTableOrder { get; set; }
    public bool GetTakeAwayOrder { get; set; }
    public bool GetDeliverOrder { get; set; }
    public bool GetHallOrder { get; set; }
    public int LastNDays { get; set; }
}
