/*
 * Carries one flat set of application-wide switches and numeric options as a transfer object.
 * Every member is a settable auto-property, so a serializer can fill it field by field, and
 * nothing here is computed or validated.
 */
using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class ApplicationSettingDto : IDto
    {
        /// <summary>
        /// Route string from a get-only property with no JsonIgnore, so Newtonsoft writes it out
        /// but skips it when reading.
        /// </summary>
        public string Url => "SynhronizationApplicationSetting";

        public int Id { get; set; }

        public bool SumOnlyClosedOrderInReport { get; set; }

        public bool PrintComboItems { get; set; }

        public bool LockOrderAfterChequePrinted { get; set; }

        public bool IncludeDeliverPrice { get; set; }

        public bool AutoCalculateProductSelfPrice { get; set; }

        /// <summary>
        /// Held as a raw int with no enum type, so any value passes through unchecked. The same
        /// holds for OrderBy, ApplicationCashboxType, ShiftClosedData, CartVersion, MenuUIVersion
        /// and TableClickStrategy.
        /// </summary>
        public int SortBy { get; set; }

        public int OrderBy { get; set; }

        public bool AutoCompleteCallCenterOrder { get; set; }

        public bool GroupingNewOrderItemsInCookingScreen { get; set; }

        public int ApplicationCashboxType { get; set; }

        public bool PrintShiftInfromationWhenItsOpened { get; set; }

        public int ShiftClosedData { get; set; }

        public bool PrintShiftOrderInfromationWhenItsClosed { get; set; }

        public bool CanCloseShiftIfAnyOrderOpenState { get; set; }

        public int CartVersion { get; set; }

        public bool AutoNavigateNewCompleteOrderView { get; set; }

        public bool PrintFiskalChequeInstedDefault { get; set; }

        public bool CloseAndOpenZReportInFiskal { get; set; }

        public bool IsQuavonoSettingConfigurated { get; set; }

        /// <summary>
        /// Defaults to TimeSpan.Zero when not supplied.
        /// </summary>
        public TimeSpan DayTransitionInReports { get; set; }

        /// <summary>
        /// Initialized to 24, so a new instance, or one deserialized from JSON that lacks this key,
        /// keeps 24 rather than 0.
        /// </summary>
        public int СompletedOrderRestoreRestrictionHours { get; set; } = 24;

        public bool EnableWriteCommentPerOrderItem { get; set; }

        public int MenuUIVersion { get; set; }

        public bool IsPieceSaleByWeightProhibited { get; set; }

        public bool PrintSuccessfulQuavonoPaymentReceipt { get; set; }

        public bool UseStopList { get; set; }

        public int TableClickStrategy { get; set; }

        public bool ResetOrderNumbersWhenShiftClosed { get; set; }

        public bool ClearStopListWhenShiftClosed { get; set; }

        public bool UseFiskalPreCheque { get; set; }
    }
}
