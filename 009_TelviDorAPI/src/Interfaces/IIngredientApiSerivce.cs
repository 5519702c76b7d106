/*
 * Declares ingredient creation, updating, paged search, a full list, deletion and relation
 * lookups. Create and update share IngredientRequestDto, while the list reads return
 * IngredientDto.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IIngredientApiSerivce
    {
        Task<Result> CreateIngredient(IngredientRequestDto ingredientDto);
        Task<Result> UpdateIngredient(IngredientRequestDto ingredientDto);
        /// <summary>
        /// categoryId and type are optional, defaulting to 0 and -1, so only the page, page size
        /// and search string are required.
        /// </summary>
        Task<PaginationObject<IngredientDto>> Get(int currentPage, int pageSize, string searchingString, int categoryId = 0, int type = -1);
        Task<IEnumerable<IngredientDto>> GetAllIngredients();
        /// <summary>
        /// Delete takes the Ingredient entity itself, not an id, and reports its outcome through a
        /// Result.
        /// </summary>
        Task<Result> DeleteIngredient(Ingredient model);

        Task<IngredientRelationDto> GetIngredientRelations(int id);

        /// <summary>
        /// Get list of products that use given ingredient in recipes
        /// </summary>
        Task<List<IngredientInRecipeDto>> GetIngredientInRecipes(int ingredientId);
    }

}
