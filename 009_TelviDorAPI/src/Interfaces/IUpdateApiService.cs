/*
 * Generic contract with a single Put that takes a model and reports success as bool.
 */
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IUpdateApiService<TModel>
    {
        Task<bool> Put(TModel model);
    }
}
