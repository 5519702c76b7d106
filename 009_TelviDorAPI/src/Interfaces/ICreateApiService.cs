/*
 * Generic create contract: Post sends one model and reports its outcome only as a bool.
 */
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ICreateApiService<TModel>
    {
        Task<bool> Post(TModel model);
    }
}
