/*
 * Declares the asynchronous contract for reading and saving the application's setting groups: VCR,
 * application, Telegram, kitchen printer, synchronization, pre-order, kitchen and distribution UI
 * colours, Qrchik, Tasnif and stop list. Most groups come as a Get/Update pair. Reads hand back
 * the setting object directly, and writes report their outcome through a Result. The remaining
 * calls are standalone reads and ResyncPrinter.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IApplicationApiService
    {
        Task<Result> UpdateVCRSettings(VCRSetting vCRSettings);
        Task<VCRSetting> GetVCRSettings();
        Task<VCRSetting> GetActiveVCRSetting();
        /// <summary>
        /// Writes take an ApplicationSettingDto, but GetApplicationSetting returns the
        /// ApplicationSetting entity, so a caller that edits a fetched setting must map it to the
        /// DTO before saving; synchronization settings follow the same split.
        /// </summary>
        Task<Result> UpdateApplicationSetting(ApplicationSettingDto applicationSetting);
        Task<ApplicationSetting> GetApplicationSetting();
        Task<Result> UpdateTelegramSetting(TelegramSetting telegramSetting);
        Task<TelegramSetting> GetTelegramSetting();
        Task<Result> UpdateKitchenPrinterSetting(PrinterKitchenSetting printerKitchenSetting);
        Task<PrinterKitchenSetting> GetPrinterKitchenSetting();
        Task<SynchronizationSetting> GetSynchronizationSetting();
        Task<Result> UpdateSynchronizationSetting(SynchronizationSettingDto synchronizationSettingDto);
        Task<ApplicationGlobalSettingDto> GetApplicationGlobalSetting();
        Task<ApplicationMainSettingDto> GetMainApplicationSetting();
        Task<System.Collections.Generic.IEnumerable<VCRDevice>> GetVCRDevices();
        Task<PreOrderSetting> GetPreOrderSetting();
        Task<Result> UpdatePreOrderSetting(PreOrderSetting preOrderSetting);
        /// <summary>
        /// Unlike the plain getters, initial data comes wrapped in Result&lt;InitialData&gt;, so
        /// callers check the outcome before using the data.
        /// </summary>
        Task<Result<InitialData>> GetInitialData();
        Task<System.Collections.Generic.IEnumerable<BackgroundAndForegroundColorDto>> GetKitchenUISetting();
        Task<System.Collections.Generic.IEnumerable<BackgroundAndForegroundColorDto>> GetDistributionUISetting();
        Task<Result> UpdateKitchenUISetting(System.Collections.Generic.IEnumerable<BackgroundAndForegroundColorDto> backgroundAndForegroundColorDtos);
        Task<Result> UpdateDistributionUISetting(System.Collections.Generic.IEnumerable<BackgroundAndForegroundColorDto> backgroundAndForegroundColorDtos);
        Task<WebEvnovikConnectionDto> GetWebEvnovikConnection();
        Task<Result> ResyncPrinter();
        Task<Result<EvnovikQrPaymentDto>> GetEvnovikQrPaymentData();
        Task<QrchikSetting> GetQrchikSetting();
        /// <summary>
        /// Pull returns the setting inside a Result, so it can report failure, while
        /// GetQrchikSetting returns the setting bare.
        /// </summary>
        Task<Result<QrchikSetting>> PullQrchikSetting();
        Task<Result> UpdateQrchikSetting(QrchikSetting qrchik);
        Task<TasnifSetting> GetTasnifSetting();
        Task<Result> UpdateTasnifSetting(TasnifSetting setting);
        Task<StopListSetting> GetStopListSetting();
        Task<Result> UpdateStopListSetting(StopListSetting setting);
    }
}
