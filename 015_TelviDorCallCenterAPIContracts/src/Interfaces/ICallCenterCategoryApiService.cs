/*
 * Declares async category operations: loading CallCenterCategory items, creating and updating from
 * a CallCenterCategoryDto that comes back inside a Result, and deleting by integer id with a bool
 * outcome.
 */
using TelviDor.CallCenterAPI.Contracts.Models;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.CallCenterAPI.Contracts.Interfaces
{
    public interface ICallCenterCategoryApiService
    {
        Task<IEnumerable<CallCenterCategory>> LoadCategories();
        Task<Result<CallCenterCategoryDto>> CreateCategory(CallCenterCategoryDto category);
        Task<Result<CallCenterCategoryDto>> UpdateCategory(CallCenterCategoryDto category);
        Task<bool> DeleteCategory(int categoryid);
    }
}
