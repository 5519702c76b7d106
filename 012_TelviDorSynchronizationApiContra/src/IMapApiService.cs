/*
 * Declares asynchronous map lookups: suggestions for a query text, and geocoding a query against a
 * caller-supplied uri.
 */
using System.Threading.Tasks;
using TelviDor.Shared.DTO;

namespace TelviDor.Synchronization.Api.Contracts
{
    public interface IMapApiService
    {
        Task<MapSuggestDto> GetMapSuggests(string q);
        Task<GeoResult> GetGeoCode(string q, string uri);
    }
}
