/*
 * Adds two hall lookups to the generic item service for Hall: all halls, and the halls-and-tables
 * list as HallAndTableDTO items.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Services
{
    public class HallApiService : GenericItemApiService<Hall>, IHallApiService
    {
        public HallApiService(TelviDorHttpClient httpClient) : base(httpClient)
        {
        }

        public async Task<IEnumerable<Hall>> GetAllHalls()
        {
            // BaseUrl comes from the base class, so its value sets the prefix of both paths.
            var url = $"{BaseUrl}/all";
            return await _client.GetAsync<IEnumerable<Hall>>(url);
        }

        public async Task<IEnumerable<HallAndTableDTO>> GetHallAndTableDTOs()
        {
            var url = $"{BaseUrl}/halls-and-tables";
            return await _client.GetAsync<IEnumerable<HallAndTableDTO>>(url);
        }
    }
}
