/*
 * Declares hall layout management. It lists, creates, updates, deletes and duplicates layouts,
 * reads and updates a layout's detail by id, and changes a layout's active status. It also reads
 * or updates a global setting that takes no id.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IHallLayoutService
    {
        Task<IEnumerable<GetHallLayoutDto>> GetAll();
        Task<Result> Create(CreateOrUpdateHallLayoutDto createOrUpdateHallLayoutDto);
        Task<Result> Update(int id, CreateOrUpdateHallLayoutDto createOrUpdateHallLayoutDto);
        Task<Result> Delete(int id);
        Task<GetHallLayoutDetailDto> GetHallLayoutDetail(int id);
        Task<Result> UpdateHallLayoutDetail(int id, UpdateHallLayoutDetailDto updateHallLayoutDetailDto);
        Task<Result> UpdateActiveStatus(int id, UpdateLayoutStatusDto updateLayoutStatusDto);
        /// <summary>
        /// Unlike the other updates, this returns a GetHallLayoutGlobalSettingDto inside the
        /// Result, the same type that GetHallLayoutGlobalSetting reads.
        /// </summary>
        Task<Result<GetHallLayoutGlobalSettingDto>> UpdateGlobalSetting(UpdateLayoutGlobalSettingDto updateLayoutGlobalSettingDto);
        Task<GetHallLayoutGlobalSettingDto> GetHallLayoutGlobalSetting();
        Task<Result> CreateHallLayoutDuplicate(CreateHallLayoutDuplicateDto createHallLayoutDuplicateDto);
    }
}
