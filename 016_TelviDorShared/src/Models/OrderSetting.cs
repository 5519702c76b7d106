/*
 * Pairs an order entity with the printer setting to use for it.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.Models;
public class OrderSetting
{
    public Order Order { get; set; }
    public PrinterSetting Setting { get; set; }
}
