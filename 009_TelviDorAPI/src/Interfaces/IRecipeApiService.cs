/*
 * Declares recipe reads by product id, ingredient id or recipe id, plus a paged search, an Excel
 * export listing and deletion.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IRecipeApiService
    {
        Task<Result<EntityRecipeDto>> GetRecipeByProductId(int productId);
        Task<Result<EntityRecipeDto>> GetRecipeByIngredientId(int ingredientId);
      /// <summary>
      /// Takes a list of product ids and a replaceSP flag, and returns one list of RecipeExcelDto
      /// rows.
      /// </summary>
      Task<List<RecipeExcelDto>> GetRecipesForExcel(IEnumerable<int> productsIdList, bool replaceSP);
        /// <summary>
        /// Pages by current page and page size. searchingString is null when omitted.
        /// </summary>
        Task<PaginationObject<RecipeDto>> Get(int currentPage, int pageSize, string searchingString = null);
        Task<RecipeDto> GetRecipeWithIngredients(int id);
        Task<bool> Delete(int id);
    }
}
