/*
 * Declares reading all printer settings, reading one by OrderType, and updating one from a DTO.
 * The update returns the resulting entity inside Result.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IPrinterSettingApiService
    {
        Task<List<PrinterSetting>> GetPrinterSettings();
        Task<PrinterSetting> GetPrinterSetting(OrderType orderType);
        Task<Result<PrinterSetting>> UpdatePrinterSetting(PrinterSettingDTO printerSettingDTO);
    }
}
