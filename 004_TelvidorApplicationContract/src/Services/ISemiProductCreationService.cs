/*
 * Declares the semi-product creation contract. ManageSemiProduct takes a container DTO with the
 * acting worker id and returns the domain container, and CancelCreation returns that container
 * wrapped in a Result. The getters read one container or its detail by id, or a page filtered by
 * id list, date range and search text.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface ISemiProductCreationService
    {
        Task<Result<SemiProductCreationContainer>> CancelCreation(int id, int workerId);
        Task<SemiProductCreationContainer> ManageSemiProduct(SemiProductContainerDto semiProductCreationDto, int workerId);
        Task<SemiProductContainerDto> GetSemiProduct(int id);
        Task<SemiProductCreationContainerDetailDto> GetSemiProductDetail(int id);
        Task<PaginationObject<SemiProductDisplayDto>> GetSemiProducts(IEnumerable<int> idList, DateTime from, DateTime to, int currentPage, int pageSize, string searchingString);
    }
}
