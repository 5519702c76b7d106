using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Global application settings
    /// </summary>
    public class ApplicationSetting : BaseEntity, INeedSync, ISyncable
    {
        /// <summary>
        /// Counting items and summing value in the shift report after completion of the order
        /// </summary>
        public bool SumOnlyClosedOrderInReport { get; set; } = false;

        /// <summary>
        /// The default values below apply only to instances created in code.
        /// </summary>
        public bool PrintComboItems { get; set; } = false;

        /// <summary>
        /// Check and lock order if reciept was printed(yoki chek chiqqanda zakazni yopsin aliposda)
        /// </summary>
        public bool LockOrderAfterChequePrinted { get; set; } = false;
        public bool IncludeDeliverPrice { get; set; } = false;

        /// <summary>
        /// Automatic calculation of product self-cost(Xorjga zakaz berishda ozu xorj cost hisoblasin tovarning sotilgan vaqtidagi oziyam)
        /// </summary>
        public bool AutoCalculateProductSelfPrice { get; set; } = false;

        /// <summary>
        /// Product sort by time or name(Tovarni sortirovat qilib qaytarish)
        /// </summary>
        public SortByOrder SortBy { get; set; }
        public OrderBy OrderBy { get; set; }

        /// <summary>
        /// Mobile app background image path
        /// </summary>
        public string MobileAppBackgroundImagePath { get; set; }

        /// <summary>
        /// External order will be completed automatically when all of them are ready and delivered
        /// </summary>
        public bool AutoCompleteExternalOrder { get; set; } = false;
        public bool GroupingNewOrderItemsInCookingScreen { get; set; } = false;
        public ApplicationCashboxType ApplicationCashboxType { get; set; }
        public bool PrintShiftInfromationWhenItsOpened { get; set; }
        public ShiftClosedData ShiftClosedData { get; set; }
        public bool PrintShiftOrderInfromationWhenItsClosed { get; set; }
        public bool CanCloseShiftIfAnyOrderOpenState { get; set; }
        public CartVersion CartVersion { get; set; }
        public bool AutoNavigateNewCompleteOrderView { get; set; }
        public bool PrintFiskalChequeInstedDefault { get; set; } = false;
        /// <summary>
        /// Uses a Cyrillic "С" as its first letter, so searching for the name with a Latin C will
        /// not find it.
        /// </summary>
        public int СompletedOrderRestoreRestrictionHours { get; set; } = 24;
        public bool CloseAndOpenZReportInFiskal { get; set; } = false;
        public bool IsQuavonoSettingConfigurated { get; set; } = false;
        /// <summary>
        /// The time of day at which one report day ends and the next begins.
        /// </summary>
        public TimeSpan DayTransitionInReports { get; set; }
        /// <summary>
        /// Nullable: no external video-recording device is set by default.
        /// </summary>
        public int? ExternalVCRDeviceId { get; set; }
        public VCRDevice ExternalVCRDevice { get; set; }
        public bool EnableWriteCommentPerOrderItem { get; set; }
        public MenuUIVersion MenuUIVersion { get; set; }
        public bool IsPieceSaleByWeightProhibited { get; set; } = false;

        ///<summary>
        ///Печать экомеркации после успешной оплаты рахмат после оплаты
        ///</summary>
        public bool PrintSuccessfulQuavonoPaymentReceipt { get; set; } = false;
        public bool UseStopList { get; set; } = false;
        public bool ResetOrderNumbersWhenShiftClosed { get; set; }
        public bool ClearStopListWhenShiftClosed { get; set; }
        public WorkerShiftPrintItemSortType WorkerShiftPrintItemSortType { get; set; }

        /// <summary>
        /// Стратегия поведения при клике на столик при активном заказе-доставке:
        /// DontCare – ничего не делать;
        /// AskOpenTable – спрашивать «Открыть стол?»;
        /// CloseDelivery – сразу переключиться на стол.
        /// </summary>
        public TableClickStrategy TableClickStrategy { get; set; }
        public bool UseFiskalPreCheque { get; set; } = false;
        public bool IsMandatoryMarkingScanDeferredAllowed { get; set; } = false;
        public bool IsCatering { get; set; } = false;
        public bool UseNewCustomerSelection { get; set; }
        public bool AskGuestCountOnNewTableOrder { get; set; } = false;
        public bool NeedSync { get; set; }
    }
}
