/*
 * Creates, updates and deletes recipes remotely; create and update return a Result-wrapped DTO.
 */
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services.CallCenter
{
    public interface IRemoteRecipeService
    {
        Task<Result<CallCenterRecipeDto>> CreateRecipeInCallCenter(RecipeDto recipeDto);
        Task<Result<CallCenterRecipeDto>> UpdateRecipeInServer(RecipeDto recipeDto);
        /// <summary>
        /// Deletes by recipe article id and reports the outcome as a plain bool.
        /// </summary>
        Task<bool> DeleteRecipe(int recipeArticleId);
    }
}
