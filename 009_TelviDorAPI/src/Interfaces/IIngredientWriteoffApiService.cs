using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    /// <summary>
    /// Ingredient write-offs, listed by date range and paged.
    /// </summary>
    public interface IIngredientWriteoffApiService
    {
        Task<PaginationObject<IngredientWriteoffDto>> GetIngredientsWriteoff(DateTime from, DateTime to, int currentPage, int pageSize);

        Task<Result> Create(IngredientWriteoffDto inventoryWriteoffDto);

        /// <summary>
        /// Cancel returns only a bool, unlike Create, which returns a Result.
        /// </summary>
        Task<bool> Cancel(int id);

        /// <summary>
        /// Deleting a write-off cancels it (its stock comes back); the server takes the worker from
        /// the request header.
        /// </summary>
        Task<bool> Delete(int id, int workerId);

        /// <summary>
        /// Writes off ingredients by product rather than ingredient by ingredient.
        /// </summary>
        Task<Result> WriteoffByProductId(WriteoffByProductRequest writeoffByProductRequest);
    }
}
