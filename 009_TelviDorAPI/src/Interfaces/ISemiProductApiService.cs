/*
 * Declares semi-product operations: a paged text search, an unpaged full list, and create, update
 * and delete calls that each report back through a Result.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ISemiProductApiService
    {
        Task<PaginationObject<SemiProductDto>> Get(int currentPage, int pageSize, string searchingString);
        Task<IEnumerable<SemiProductDto>> GetAll();
        Task<Result> Create(SemiProductDto model);
        Task<Result> Update(SemiProductDto model);
        Task<Result> Delete(int id);
    }
}
