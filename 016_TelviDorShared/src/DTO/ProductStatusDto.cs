/*
 * Product on-sale state for listing, and a smaller shape for changing that state.
 */
namespace TelviDor.Shared.DTO
{
    public class ProductStatusDto
    {
        /// <summary>
        /// Sets every field at once; there is no parameterless constructor.
        /// </summary>
        public ProductStatusDto(int id, string title, int categoryId, string categoryTitle, bool inSale)
        {
            Id = id;
            Title = title;
            CategoryId = categoryId;
            CategoryTitle = categoryTitle;
            InSale = inSale;
        }
        public int Id { get; set; }

        public string Title { get; set; }

        public int CategoryId { get; set; }

        public string CategoryTitle { get; set; }

        public bool InSale { get; set; }
    }

    public class UpdateProductStatusDto
    {
        /// <summary>
        /// Carries only the id and the new InSale value.
        /// </summary>
        public UpdateProductStatusDto(int id, bool inSale)
        {
            Id = id;
            InSale = inSale;
        }
        public int Id { get; set; }

        public bool InSale { get; set; }
    }
}
