/*
 * Combo product entry: its own id plus a product id and name.
 */
namespace TelviDor.WPF.Models
{
    public interface IComboProduct
    {
        int Id { get; set; }
        string ProductName { get; set; }
        int ProductId { get; set; }
    }
}
