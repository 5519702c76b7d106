/*
 * Declares updating a TV control style from a DTO and fetching the stored style for a TvType.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ITvControlsStyleApiService
    {
        Task<bool> UpdateStyle(TvControlStyleDto style);
        Task<TvControlsStyle> GetTvControlsStyle(TvType type);
    }
}
