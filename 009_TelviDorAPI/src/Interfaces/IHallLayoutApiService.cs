using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    /// <summary>
    /// Service for managing hall layouts
    /// </summary>
    public interface IHallLayoutApiService
    {
        /// <summary>
        /// Get all hall layouts
        /// </summary>
        Task<IEnumerable<GetHallLayoutDto>> GetAllHallLayouts();

        /// <summary>
        /// Create a new hall layout
        /// </summary>
        Task<Result> CreateHallLayout(CreateOrUpdateHallLayoutDto createOrUpdateHallLayoutDto);

        /// <summary>
        /// Update an existing hall layout
        /// </summary>
        Task<Result> UpdateHallLayout(int id, CreateOrUpdateHallLayoutDto createOrUpdateHallLayoutDto);

        /// <summary>
        /// Delete a hall layout
        /// </summary>
        Task<Result> DeleteHallLayout(int id);

        /// <summary>
        /// Create a duplicate of an existing hall layout
        /// </summary>
        Task<Result> CreateHallLayoutDuplicate(CreateHallLayoutDuplicateDto createHallLayoutDuplicateDto);

        /// <summary>
        /// Update hall layout details
        /// </summary>
        Task<Result> UpdateHallLayoutDetail(int id, UpdateHallLayoutDetailDto updateHallLayoutDetailDto);

        /// <summary>
        /// Get hall layout detail by id
        /// </summary>
        Task<GetHallLayoutDetailDto> GetHallLayoutDetail(int id);

        /// <summary>
        /// Update hall layout active status
        /// </summary>
        Task<Result> UpdateHallLayoutAciveStatus(int id, UpdateLayoutStatusDto dto);

        /// <summary>
        /// Update hall layout global setting
        /// </summary>
        Task<Result> UpdateHallLayoutGlobalSetting(UpdateLayoutGlobalSettingDto dto);

        /// <summary>
        /// Get hall layout global setting
        /// </summary>
        Task<GetHallLayoutGlobalSettingDto> GetHallLayoutGlobalSetting();
    }
}
