/*
 * Serves and updates receipt printer settings, looked up by order type and read and written
 * straight through the EF Core context. Reads return either the entity or a DTO whose logo paths
 * are turned into absolute links for the current request's host. An update first saves or deletes
 * logo image files through IImageService and writes the resulting paths onto the incoming entity.
 * It then replaces the whole row and notifies clients: kiosk settings go to KioskHub with no data,
 * and others go to CommonHub with the saved entity.
 */
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Telvidor.Application.Common.Services;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Hubs;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public class PrinterSettingController : BaseController
    {
        readonly TelviDorDbContext _dbContext;
        private readonly IImageService _imageService;
        private readonly IHubContext<KioskHub> _kioskHubContext;
        private readonly IHubContext<CommonHub> _hubContext;

        public PrinterSettingController(TelviDorDbContext dbContext, IImageService imageService, IHubContext<KioskHub> kioskHubContext, IHubContext<CommonHub> hubContext)
        {
            _dbContext = dbContext;
            _imageService = imageService;
            _kioskHubContext = kioskHubContext;
            _hubContext = hubContext;
        }

        [HttpGet]
        public async Task<List<PrinterSetting>> GetPrinterSettings()
        {
            // Returns every row, with no filter or paging.
            var printerSetting = await _dbContext.PrinterSettings.ToListAsync();
            return printerSetting;
        }

        [HttpGet("{orderType}")]
        public async Task<PrinterSetting> GetPrinterSetting(OrderType orderType)
        {
            // Takes the first row for the order type, or null when there is none, and returns it
            // as-is.
            var printerSetting = await _dbContext.PrinterSettings.FirstOrDefaultAsync(x => x.OrderType == orderType);
            return printerSetting;
        }

        [HttpGet("dto/{orderType}")]
        public async Task<PrinterSettingGetDto> GetPrinterSettingDto(OrderType orderType)
        {
            // Built as the scheme, then "://", then the host with any port, so logo links point
            // back at the host the caller reached.
            var url =  string.Format("{0}://{1}", Request.Scheme, Request.Host);
            // The projection runs inside the query, so only the listed columns are read. Blank or
            // missing logo paths become null instead of a bare base address.
            var printerSetting = await _dbContext.PrinterSettings.Where(x => x.OrderType == orderType).Select(f =>
                new PrinterSettingGetDto
                {
                    FooterFontSize = f.FooterFontSize,
                    FooterFontWeight = f.FooterFontWeight,
                    FooterText = f.FooterText,
                    HeaderFontSize = f.HeaderFontSize,
                    HeaderFontWeight = f.HeaderFontWeight,
                    HeaderPhoneNumberFontWeight = f.HeaderPhoneNumberFontWeight,
                    HeaderPhoneNumberTextFontSize = f.HeaderPhoneNumberTextFontSize,
                    HeaderText = f.HeaderText,
                    LogoBottomHeigth = f.LogoBottomHeigth,
                    LogoBottomWidth = f.LogoBottomWidth,
                    LogoPathBottom = !string.IsNullOrWhiteSpace(f.LogoPathBottom) ? url + f.LogoPathBottom : null,
                    LogoPathTop = !string.IsNullOrWhiteSpace(f.LogoPathTop) ? url + f.LogoPathTop : null,
                    LogoTopHeigth = f.LogoTopHeigth,
                    LogoTopWidth = f.LogoTopWidth,
                    OrderNumberFontSize = f.OrderNumberFontSize,
                    OrderNumberFontWeight = f.OrderNumberFontWeight,
                    ShowDebtInfo = f.ShowDebtInfo,
                    ShowLogoBottom = f.ShowLogoBottom,
                    ShowLogoTop = f.ShowLogoTop,
                    ShowOrderNumber = f.ShowOrderNumber,
                    ShowPaymentsType = f.ShowPaymentsType,
                    ShowPhoneNumberInsteadOfOrderNumber = f.ShowPhoneNumberInsteadOfOrderNumber,
                    ShowServicePercentage = f.ShowServicePercentage,
                    ShowServicePercentageTitle = f.ShowServicePercentageTitle,
                    ShowWorkerCreatedName = f.ShowWorkerCreatedName,
                    SplitTakeAwayAndTableOrder = f.SplitTakeAwayAndTableOrder,
                    DisplayCashierName = f.DisplayCashierName,
                    TotalsFontWeight = f.TotalsFontWeight,
                    TotalsFontSize = f.TotalsFontSize,
                    ItemsFontWeight = f.ItemsFontWeight,
                    ItemsFontSize = f.ItemsFontSize
                }
            ).FirstOrDefaultAsync();
            return printerSetting;
        }

        [HttpPut]
        public async Task<IActionResult> UpdateSetting([FromBody] PrinterSettingDTO printerSettingDTO)
        {
            // For each logo, new bytes save a new file and store its path. Otherwise the change
            // flag deletes the stored file and clears the path. With neither, the path the client
            // sent is kept.
            if (printerSettingDTO.BotImage != null && printerSettingDTO.BotImage.ImagesByte != null)
            {
                // The first item of the save result is the value stored as the logo path.
                printerSettingDTO.PrinterSetting.LogoPathBottom = _imageService.SaveImage(printerSettingDTO.BotImage.ImagesByte, printerSettingDTO.BotImage.Extension).Item1;
            }
            else if (printerSettingDTO.BotImageChanged)
            {
                // The current row is read untracked because the incoming entity with the same key
                // is attached by Update later, and a tracked copy would make that attach fail.
                PrinterSetting currentSetting = await _dbContext.PrinterSettings.AsNoTracking().FirstOrDefaultAsync(x => x.Id == printerSettingDTO.PrinterSetting.Id);
                _imageService.DeleteImages(new List<string> { currentSetting.LogoPathBottom });
                printerSettingDTO.PrinterSetting.LogoPathBottom = null;
            }

            // The top logo follows the same three cases, independently of the bottom one, so one
            // logo can be replaced while the other is removed.
            if (printerSettingDTO.TopImage != null && printerSettingDTO.TopImage.ImagesByte != null)
            {
                printerSettingDTO.PrinterSetting.LogoPathTop = _imageService.SaveImage(printerSettingDTO.TopImage.ImagesByte, printerSettingDTO.TopImage.Extension).Item1;
            }
            else if (printerSettingDTO.TopImageChanged)
            {
                PrinterSetting currentSetting = await _dbContext.PrinterSettings.AsNoTracking().FirstOrDefaultAsync(x => x.Id == printerSettingDTO.PrinterSetting.Id);
                _imageService.DeleteImages(new List<string> { currentSetting.LogoPathTop });
                printerSettingDTO.PrinterSetting.LogoPathTop = null;
            }

            // Image files are handled before this try, so their failures are not turned into the
            // BadRequest result below.
            try
            {
                // Update overwrites every column of the row with the incoming entity, including
                // the logo paths just set.
                _dbContext.PrinterSettings.Update(printerSettingDTO.PrinterSetting);
                await _dbContext.SaveChangesAsync();
                // Kiosk clients get only a signal with no payload, while other clients receive the
                // saved entity.
                if (printerSettingDTO.PrinterSetting.OrderType is OrderType.Kiosk)
                {
                    await _kioskHubContext.Clients.All.SendAsync("PrinterSettingChanged");
                }
                else
                {
                    await _hubContext.Clients.All.SendAsync("PrinterSettingChanged", printerSettingDTO.PrinterSetting);
                }
                // Wrapping the entity in a Result gives success and failure answers the same
                // shape.
                var result = new Result<PrinterSetting>() { IsSuccess = true, Value = printerSettingDTO.PrinterSetting };
                return Ok(result);
            }
            catch (Exception ex)
            {
                // A failure while saving or during either hub send lands here, and the exception
                // message is returned to the caller.
                var result = new Result<PrinterSetting>() { IsSuccess = false, Message = ex.Message };
                return BadRequest(result);
            }

        }
    }
}
