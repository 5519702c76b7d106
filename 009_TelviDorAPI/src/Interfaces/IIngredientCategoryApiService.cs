/*
 * Extends the item contract for IngredientCategory with a full list read, plus create and update
 * calls that report their outcome through a Result.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IIngredientCategoryApiService : IItemApiService<IngredientCategory>
    {
        Task<List<IngredientCategory>> GetList();

        #region manage ingredient categories

        Task<Result> CreateIngredientCategory(IngredientCategory ingredientCategory);

        Task<Result> UpdateIngredientCategory(IngredientCategory ingredientCategory);

        #endregion
    }

}
