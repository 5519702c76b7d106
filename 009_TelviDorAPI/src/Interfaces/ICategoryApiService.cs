/*
 * Extends the shared get-and-delete contract for ProductCategory with category creation and
 * updating, desktop menu queries and bulk category settings. Create and update take a
 * ProductMultiCategory and return a Result<ProductCategory>, while the food point and printer
 * updates report their outcome only as a bool.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Request;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ICategoryApiService:IGetAndDeleteApiService<ProductCategory>
    {
        Task<Result<ProductCategory>> CreateCategory(ProductMultiCategory productMultiCategory);
        Task<Result<ProductCategory>> UpdateCategory(ProductMultiCategory productMultiCategory);
        Task<DesktopMenu> GetDesktopMenu();
        /// <summary>
        /// Returns the same DesktopMenu type as GetDesktopMenu but is narrowed by one product group
        /// id.
        /// </summary>
        Task<DesktopMenu> GetCategoriesByProductGroupId(int productGroupId);
        /// <summary>
        /// includeProducts is optional and defaults to false; callers pass true where the
        /// categories' products are needed.
        /// </summary>
        Task<List<ProductCategory>> GetCategoriesByIngredient(bool isIngredient, bool includeProducts = false);
        Task<List<ProductCategory>> GetAllCategories(bool includeProducts = false);
        Task<bool> UpdateFoodPointCategory(ProductCategory productCategory);
        Task<bool> SetPrinterSettingToCategories(CategoryPrinter categoryPrinter);
    }
}
