/*
 * Declares async recipe operations: create and update take and return a CallCenterRecipeDto inside
 * a Result, delete by id returns a plain Result, and the list call yields a collection of recipe
 * DTOs.
 */
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Contracts.Interfaces
{
    public interface ICallCenterRecipeApiService
    {
        Task<Result<CallCenterRecipeDto>> CreateRecipe(CallCenterRecipeDto recipeResponse);
        Task<Result<CallCenterRecipeDto>> UpdateRecipe(CallCenterRecipeDto recipeResponse);
        Task<Result> DeleteRecipe(int id);
        Task<IEnumerable<CallCenterRecipeDto>> GetCallCenterRecipesList();

    }
}
