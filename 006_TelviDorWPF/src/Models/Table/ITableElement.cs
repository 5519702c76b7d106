/*
 * Table layout element contract exposing only whether it has an order.
 */
namespace TelviDor.WPF.Models.Table
{
    public interface ITableElement
    {
        bool HasOrder { get; }
    }
}
