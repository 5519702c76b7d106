/*
 * Gives unit types the shared generic item client behaviour by handing the HTTP client to
 * GenericItemApiService.
 */
namespace TelviDor.API.Services
{
    using TelviDor.Domain.Entities;
    using TelviDor.Domain.Entities.DTO;
    using TelviDor.API.Interfaces;

    public class UnitTypeApiService : GenericItemApiService<UnitType>, IUnitTypeApiService
    {
        public UnitTypeApiService(TelviDorHttpClient httpClient) : base(httpClient)
        {
        }
    }
}
