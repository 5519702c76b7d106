/*
 * Ingredient category transfer object. Url always returns "ingredientCategory", the fixed value
 * its IDto contract asks for.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class IngredeintCategoryDto : IDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }

        public string Url => "ingredientCategory";
    }
}
