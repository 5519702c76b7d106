/*
 * Declares tariff management. Create and update return plain tasks, while delete returns a Result.
 * Reads cover all tariffs, a searched page, and the modifications of one tariff.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface ITariffService
    {
        Task Create(TariffDto tariffDto);
        Task<Result> Delete(int id);
        Task<List<TariffDto>> GetAllTariffs();
        Task<PaginationObject<TariffDto>> GetTariffs(int currentPage, int pageSize, string searchingString);
        Task Update(UpdateTariffDto tariffDto);
        Task<IEnumerable<TariffModificationDto>> GetTariffModifications(int tariffId);
    }
}
