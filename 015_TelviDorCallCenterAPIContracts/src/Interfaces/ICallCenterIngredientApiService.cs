/*
 * Declares async ingredient operations: create and update take and return a
 * CallCenterIngredientDto inside a Result, delete by id returns a plain Result, and listing yields
 * CallCenterIngredientListDto items whose unit arrives as a string.
 */
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Contracts.Interfaces
{
    public interface ICallCenterIngredientApiService
    {
        Task<Result<CallCenterIngredientDto>> CreateIngredient(CallCenterIngredientDto ingredientDto);
        Task<Result<CallCenterIngredientDto>> UpdateIngredient(CallCenterIngredientDto ingredientDto);
        Task<Result> DeleteIngredient(int id);
        Task<IEnumerable<CallCenterIngredientListDto>> GetCallCenterIngredientsList();
    }

}
