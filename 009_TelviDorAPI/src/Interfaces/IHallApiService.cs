using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    /// <summary>
    /// Halls with their tables; the paging Get and Delete are inherited as well.
    /// </summary>
    public interface IHallApiService : IGetAndDeleteApiService<Hall>
    {
        /// <summary>
        /// Get hall list and table of excluded hall list
        /// </summary>
        Task<IEnumerable<HallAndTableDTO>> GetHallAndTableDTOs(IEnumerable<int> excludeHallsIdList, int h, int w);

        /// <summary>
        /// Get all halls without tables
        /// </summary>
        Task<IEnumerable<Hall>> GetAllHalls();

        /// <summary>
        /// Get all halls with tables
        /// </summary>
        Task<IEnumerable<HallDisplayDto>> GetAllHallsWithTables();

        /// <summary>
        /// Create a new hall with tables
        /// </summary>
        Task<Result> CreateHall(Hall hall);

        /// <summary>
        /// Update an existing hall with tables
        /// </summary>
        Task<Result> UpdateHall(Hall hall);

        /// <summary>
        /// Delete a hall with tables
        /// </summary>
        Task<Result> DeleteHall(int hallId);

        /// <summary>
        /// Toggles a hall's active flag without sending the whole hall.
        /// </summary>
        Task<Result> UpdateHallActiveStatus(int hallId, bool isActive); 
    }
}
