/*
 * Declares a lookup returning TillaLookupResponseDto inside a Result, plus reading and saving of
 * Tilla settings.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface ITillaApiService
    {
        Task<Result<TillaLookupResponseDto>> TillaLookup(TillaLookupRequestDto request);
        Task<TillaSettingsResponseDto> GetTillaSettings();
        Task<Result> UpdateTillaSettings(TillaSettingsSaveDto request);
    }
}
