/*
 * Declares map address suggestions from a query string and geocoding from a query and a uri, both
 * wrapped in a Result.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IMapApiService
    {
        Task<Result<MapSuggestDto>> GetMapSuggests(string q);

        Task<Result<GeoResult>> GetMapGeoCode(string q, string uri);
    }
}
