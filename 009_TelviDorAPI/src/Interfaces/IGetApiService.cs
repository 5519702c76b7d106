/*
 * Generic paged read: Get returns one page of TModel, and its optional search string defaults to
 * null.
 */
using TelviDor.Domain.Entities.DTO;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IGetApiService<TModel>
    {
        Task<PaginationObject<TModel>> Get(int currentPage, int pageSize, string searchingString = null);
    }
}
