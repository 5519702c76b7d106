/*
 * HTTP endpoints read and store RegosDevice rows, which are matched on the pair of Token and
 * IpAddress. The GET endpoint returns the first match, or null when none exists. create-or-update
 * rejects a blank token or title. It then checks for an existing row and either adds the incoming
 * object or updates with it.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Responses;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public class RegosDeviceController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;

        public RegosDeviceController(
            TelviDorDbContext dbContext
        )
        {
            _dbContext = dbContext;
        }

        [HttpGet]
        public async Task<RegosDevice> GetRegosDevice(
            string token, 
            string ipAddress)
        {
            var regosDevice = await _dbContext.RegosDevices
                .FirstOrDefaultAsync(x => x.Token == token && x.IpAddress == ipAddress);

            return regosDevice;
        }

        [HttpPost("create-or-update")]
        public async Task<IActionResult> CreateOrUpdate(RegosDevice regosDevice)
        {
            if(string.IsNullOrWhiteSpace(regosDevice.Token) || string.IsNullOrWhiteSpace(regosDevice.Title))
            {
                // A blank Token or Title is rejected with 400 and Result.Fail before the database
                // is touched.
                return BadRequest(Result.Fail);
            }

            // AsNoTracking keeps the found row out of the change tracker, so the incoming instance
            // can later be attached by Update without clashing with a tracked copy that has the
            // same key.
            var local = await _dbContext.RegosDevices
                .AsNoTracking()
                .FirstOrDefaultAsync(x => x.Token == regosDevice.Token && x.IpAddress == regosDevice.IpAddress);

            if(local == null)
            {
                _dbContext.Add(regosDevice);
            }
            else
            {
                // Update attaches the incoming object and marks it modified by its own key values.
                // The row found by Token and IpAddress is used only to choose between Add and
                // Update.
                _dbContext.Update(regosDevice);
            }

            await _dbContext.SaveChangesAsync();
            return Ok();
        }
    }
}
