/*
 * Declares list, create, update and delete for favourite products, all built on
 * FavouireProductDto. Writes report their outcome through a Result, and delete takes only the id.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IFavouriteProductApiService
    {
        Task<List<FavouireProductDto>> GetAllFavouirteProducts();
        Task<Result> CreateFavouirteProduct(FavouireProductDto favouireProductDto);
        Task<Result> UpdateFavouirteProduct(FavouireProductDto favouireProductDto);
        Task<Result> DeleteFavouirteProduct(int id);
    }
}
