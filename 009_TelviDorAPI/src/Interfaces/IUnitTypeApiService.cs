/*
 * Extends IGetAndDeleteApiService<UnitType> with listing and entity-based delete, update and
 * create; delete returns bool, the others Result.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IUnitTypeApiService : IGetAndDeleteApiService<UnitType>
    {
        Task<IEnumerable<UnitType>> GetAllUnitTypes();
        Task<bool> DeleteUnitType(UnitType model);
        Task<Result> UpdateUnitType(UnitType model);
        Task<Result> CreateUnitType(UnitType model);
    }
}
