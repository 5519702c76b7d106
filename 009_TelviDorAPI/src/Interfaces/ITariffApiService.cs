/*
 * Declares async tariff management: a full list, a paged search, create, update and delete
 * reported as Result, and a modification list per tariff id.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Domain.Entities.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ITariffApiService
    {
        Task<IEnumerable<TariffDto>> GetAllTariffs();
        Task<PaginationObject<TariffDto>> GetTariffs(int currentPage, int pageSize, string searchingString);
        Task<Result> CreateTariff(TariffDto TariffDto);
        /// <summary>
        /// Update takes UpdateTariffDto, while creation takes the plain TariffDto.
        /// </summary>
        Task<Result> UpdateTariff(UpdateTariffDto TariffDto);
        Task<Result> DeleteTariff(int id);
        Task<IEnumerable<TariffModificationDto>> GetTariffModifications(int tariffId);
    }
}
