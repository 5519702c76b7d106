/*
 * Records a cash withdrawal from a shift's cashbox and, when a Smartone cash register is active
 * for the calling device, also sends the withdrawal to that register. On the register path, the
 * local cashbox record and the register call run inside one database transaction. The local record
 * is created first, and its SyncId becomes the register's document number. The register's JSON
 * response is then stored on that record before commit. In every other case, only the local
 * cashbox record is created.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.VCR.Models.Smartone;
using TelviDor.WebApi.Extenstions;
using TelviDor.WebApi.Factory;
using TelviDor.WebApi.Services.VCR.Smartone;
using Telvidor.Application.Contract.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using Microsoft.Extensions.Logging;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Services
{
    public class WidthdrawTransactionService : IWidthdrawTransactionService
    {
        private readonly VCRFactory _vCRFactory;
        private readonly TelviDorDbContext _dbContext;
        private readonly IHttpContextAccessor _httpContextAccessor;
        private readonly ILogger<WidthdrawTransactionService> _logger;
        private readonly ITransactionService _transactionService;

        public WidthdrawTransactionService(VCRFactory    vCRFactory,
                                           TelviDorDbContext dbContext,
                                           IHttpContextAccessor httpContextAccessor,
                                           ILogger<WidthdrawTransactionService> logger,
                                           ITransactionService transactionService)
        {
            _vCRFactory         = vCRFactory;
            _dbContext          = dbContext;
            _httpContextAccessor = httpContextAccessor;
            _logger              = logger;
            _transactionService = transactionService;
        }

        public async Task<Result> MakeTransaction(CreateShiftTransactionDto createShiftTransactionDto)
        {
            // Finds the register device that belongs to the current request's HTTP context; a
            // failed lookup sends the call down the local-only path below.
            var vcrDevice = await _dbContext.GetVCRDeviceByIPAndToken(_httpContextAccessor.HttpContext);
            // Takes the first VCRSettings row as the single register configuration for the whole
            // installation.
            var vcrSetting = await _dbContext.VCRSettings.FirstOrDefaultAsync();

            // Falls through to the local-only path when the register is not an active Smartone,
            // the device lookup failed, or the device lacks a Url or MerchantId. The register's
            // client is asked for only then: the factory has none for some types (the seeded one).
            if (vcrSetting.IsActive && vcrSetting.VCR == VCRType.Smartone && vcrDevice.IsSuccess)
            {
                if (vcrDevice.Value.Url != null && vcrDevice.Value.MerchantId != null)
                {
                    IVCRProvider vCRService = _vCRFactory.GetVCRService(vcrSetting.VCR);
                    // The client must be pointed at this device's Url before any request, because
                    // the same provider type serves every device.
                    vCRService.SetBaseUri(vcrDevice.Value.Url);

                    // If any step below returns before CommitAsync, the using disposes the
                    // transaction uncommitted, and the cashbox record created inside it is rolled
                    // back.
                    using var transaction = await _dbContext.Database.BeginTransactionAsync();

                    // The local record comes first because its SyncId is needed for the register's
                    // DocNumber.
                    var transactionAccount = await _transactionService.CreateShiftCashboxTransaction(createShiftTransactionDto);
                    if (transactionAccount.IsSuccess == false)
                        return transactionAccount;

                    // Projects only Id and Name; if no worker matches, EmployeeName is sent as
                    // null.
                    var worker = await _dbContext.Workers.Select(t => new {t.Id, t.Name})
                                .FirstOrDefaultAsync(t => t.Id == createShiftTransactionDto.WorkerId);

                    // The factory returns the Smartone client for VCRType.Smartone, which also
                    // implements the withdraw call.
                    var smartOneService = (ISmartoneService) vCRService;

                    _logger.LogInformation("Инкасация SmartOne сумма : {Amount}", createShiftTransactionDto.Amount);
                    var req = new WithdrawRequest
                    {
                        Amount = (long) (createShiftTransactionDto.Amount * 100),
                        Currency = "UZS",
                        EmployeeName = worker?.Name,
                        DocNumber = transactionAccount.Value.SyncId.ToString()
                    };

                    var response = await smartOneService.MakeWidthdraw(req, vcrDevice.Value.MerchantId);
                    // Serialized only on success, so the log shows null JSON for a failed call.
                    var serializedData = !response.IsSuccess ? null : JsonConvert.SerializeObject(response.Value);

                    _logger.LogInformation("Ответ от SmartOne {Succes} JSON:{Json}", !response.IsSuccess ? "НЕ УДАЧНО" : "УСПЕШНО", serializedData);

                    // Passes the register's own error code and message back to the caller; the
                    // local record is not kept.
                    if (!response.IsSuccess)
                        return Result.CreateFail(response.ErrorCode, response.Message);

                    // The record is still tracked from the creation call, so this assignment is
                    // written by the SaveChangesAsync that follows.
                    transactionAccount.Value.DataJson = serializedData;
                    await _dbContext.SaveChangesAsync();

                    await transaction.CommitAsync();

                    return Result.Success;
                }
            }

            // Runs the same local creation as the register path, but without a wrapping
            // transaction or any register call.
            var localTransactionResult = await _transactionService.CreateShiftCashboxTransaction(createShiftTransactionDto);
            return localTransactionResult;
        }
    }
}
