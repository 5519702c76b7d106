/*
 * Kiosk category with titles in three languages, a priority and an image.
 */
namespace TelviDor.Shared.DTO
{
    public class ProductCategoryKioskDto
    {
        public int Id { get; set; }

        public string TitleRu { get; set; }

        public string TitleUz { get; set; }

        public string TitleEn { get; set; }

        public int Priority { get; set; }

        public string Image { get; set; }
    }
}
