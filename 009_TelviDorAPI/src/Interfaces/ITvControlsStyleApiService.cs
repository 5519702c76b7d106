/*
 * Declares reading the style for a TvType and updating a style; the update reports success only as
 * a bool.
 */
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;

namespace TelviDor.API.Interfaces
{
    public interface ITvControlsStyleApiService
    {
        Task<bool> UpdateStyle(TvControlStyleDto style);

        Task<TvControlsStyle> GetTvControlsStyle(TvType type);
    }
}
