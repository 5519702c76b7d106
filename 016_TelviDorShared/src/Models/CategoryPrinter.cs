/*
 * Links a category to a printer; Attach is nullable, so it can be true, false or unset.
 */
namespace TelviDor.Shared.Models
{
    public class CategoryPrinter
    {
        public int CategoryId { get; set; }
        public int PrinterId { get; set; }
        public bool? Attach { get; set; }
    }
}
