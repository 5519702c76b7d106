/*
 * Exposes HTTP endpoints for stored VCR devices: a lookup, a create-or-update, and a status check
 * that goes through the VCR manager. The lookup and the upsert match devices the same way: among
 * rows with the given token, a row flagged IdentifyOnlyByToken wins, and otherwise the row whose
 * IpAddress matches is used. The status check decrypts the stored password with the configured key
 * and builds a credential from it.
 */
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Services;
using TelviDor.VCR.Options;
using TelviDor.WebApi.Services;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Options;

namespace TelviDor.WebApi.Controllers
{
    public class VCRDeviceController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IVCRManager _vCRManager;
        /// <summary>
        /// Key from VCROption used to decrypt each device's HashedPassword in CheckStatus.
        /// </summary>
        private readonly string _passwordKey;

        public VCRDeviceController(TelviDorDbContext dbContext, IVCRManager vCRManager, IOptions<VCROption> options)
        {
            _dbContext = dbContext;
            _vCRManager = vCRManager;
            _passwordKey = options.Value.PasswordKey;
        }

        [HttpGet]
        public async Task<VCRDevice> GetRegosDevice(string token, string ipAddress)
        {
            var regosDevices = await _dbContext.VCRDevices.Where(t => t.Token == token).ToListAsync();
            // A token-only device matches whatever IP the caller sends, so it is tried before the
            // IP match. The method returns null if neither rule finds a row.
            var regosDevice = regosDevices.FirstOrDefault(t => t.IdentifyOnlyByToken);
            regosDevice ??= regosDevices.FirstOrDefault(t => t.IpAddress == ipAddress);
            return regosDevice;
        }

        [HttpPost("create-or-update")]
        public async Task<IActionResult> CreateOrUpdate(VCRDevice regosDevice)
        {
            if (string.IsNullOrWhiteSpace(regosDevice.Token) || string.IsNullOrWhiteSpace(regosDevice.Title))
            {
                return BadRequest(Result.Fail);
            }
            // Loaded untracked so that the Update below can attach the incoming instance under the
            // same Id without clashing with a tracked copy.
            var regosDevices = await _dbContext.VCRDevices.AsNoTracking().Where(t => t.Token == regosDevice.Token).ToListAsync();
            var dbDevice = regosDevices.FirstOrDefault(t => t.IdentifyOnlyByToken);
            dbDevice ??= regosDevices.FirstOrDefault(t => t.IpAddress == regosDevice.IpAddress);
            if (dbDevice == null)
            {
                // Ignores any Id sent by the client, so a new row is added instead of one with a
                // chosen key.
                regosDevice.Id = default;
                _dbContext.VCRDevices.Add(regosDevice);
            }
            else
            {
                regosDevice.Id = dbDevice.Id;
                // Update marks every property as modified, so the stored row is overwritten with
                // the request body's values.
                _dbContext.VCRDevices.Update(regosDevice);
            }
            await _dbContext.SaveChangesAsync();
            return Ok();
        }

        [HttpGet("{id}/status")]
        public async Task<IActionResult> CheckStatus(int id)
        {
            var device = await _dbContext.VCRDevices.AsNoTracking().FirstOrDefaultAsync(x => x.Id == id);
            string autorizationToken = null;
            if (!string.IsNullOrEmpty(device.HashedPassword) && !string.IsNullOrEmpty(device.Login)) 
            {
                var decryptedPassword = HashDecryptor.DecryptCipherTextToPlainText(device.HashedPassword, _passwordKey);
                // Builds a "login:password" pair in Base64, for example login a and password b
                // give "a:b", which becomes "YTpi". The token stays null when either field is
                // empty.
                var plainTextBytes = System.Text.Encoding.UTF8.GetBytes($"{device.Login}:{decryptedPassword}");
                autorizationToken = System.Convert.ToBase64String(plainTextBytes);
            }
            var checkStatusResult = await _vCRManager.CheckStatus(new ZReportParam(device?.Url, device?.MerchantId, null, 0, autorizationToken));
            var result = checkStatusResult ? Result.Success : Result.Fail;
            return Ok(result);
        }
    }
}
