/*
 * Menu category contract: priority, nullable parent id, title, image and grid layout settings such
 * as products per row.
 */
namespace TelviDor.WPF.Models
{
    public interface IMenuCategory
    {
        int Id { get; set; }
        int Priority { get; set; }
        int? ParentId { get; set; }
        int ProductsPerRow { get; set; }
        string Title { get; set; }
        string ImageSource { get; set; }

        bool UseUniformGrid { get; }
    }
}
