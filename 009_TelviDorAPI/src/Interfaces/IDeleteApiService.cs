/*
 * Generic delete contract: Delete takes the whole model, not an id, and reports its outcome only
 * as a bool.
 */
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IDeleteApiService<TModel>
    {
        Task<bool> Delete(TModel model);
    }
}
