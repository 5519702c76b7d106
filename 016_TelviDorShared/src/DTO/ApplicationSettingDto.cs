/*
 * Carries the editable application settings as flat flags and values. They cover report and order
 * handling, shift-close behaviour, the cashbox type, fiscal and Quavono options, UI versions, the
 * table click strategy, a VCR device, the stop list, catering, guest count and print sort order.
 */
using TelviDor.Domain.Enumerations;
using System;
using TelviDor.Domain.Entities;

#pragma warning disable 1591

namespace TelviDor.Shared.DTO
{
    public class ApplicationSettingDto
    {
        public bool SumOnlyClosedOrderInReport { get; set; }

        public bool PrintComboItems { get; set; }

        public bool LockOrderAfterChequePrinted { get; set; }

        public bool IncludeDeliverPrice { get; set; }

        public bool AutoCompleteCallCenterOrder { get; set; }

        public bool AutoAcceptCallCenterOrder { get; set; }

        public SortByOrder SortBy { get; set; }

        public OrderBy OrderBy { get; set; }

        public bool ImageChanged { get; set; }

        public bool AutoNavigateNewCompleteOrderView { get; set; }

        public bool PrintShiftOrderInfromationWhenItsClosed { get; set; }
        public bool CanCloseShiftIfAnyOrderOpenState { get; set; }
        public bool PrintFiskalChequeInstedDefault { get; set; }
        public bool CloseAndOpenZReportInFiskal { get; set; }
        public bool IsQuavonoSettingConfigurated { get; set; }
        public bool PrintSuccessfulQuavonoPaymentReceipt { get; set; }
        public bool ResetOrderNumbersWhenShiftClosed { get; set; }
        public bool ClearStopListWhenShiftClosed { get; set; }

        public ApplicationCashboxType CashboxType { get; set; }

        public bool UseFiskalPreCheque { get; set; }

        public PhotoDto MobileAppBackgroundImage { get; set; }

        /// <summary>
        /// A TimeSpan can be negative or longer than a day, and nothing in this class limits it.
        /// </summary>
        public TimeSpan DayTransitionInReports { get; set; }
        public ShiftClosedData ShiftClosedData { get; set; }

        public CartVersion CartVersion { get; set; }
        public MenuUIVersion MenuUIVersion { get; set; }
        public TableClickStrategy TableClickStrategy { get; set; }
        /// <summary>
        /// Nullable, so a null value stores no VCR device id at all, which is distinct from 0.
        /// </summary>
        public int? VCRDeviceId { get; set; }

        public bool EnableCommentPerOrderItem { get; set; }

        public bool IsPieceSaleByWeightProhibited { get; set; }

        public bool UseStopList { get; set; }

        public bool IsMandatoryMarkingScanDeferredAllowed { get; set; }

        public bool IsCatering { get; set; }
        public bool UseNewCustomerSelection { get; set; }
        public bool AskGuestCountOnNewTableOrder { get; set; }
        public WorkerShiftPrintItemSortType WorkerShiftPrintItemSortType { get; set; }

        /// <summary>
        /// The first letter of this name is the Cyrillic С, not a Latin C, so code or JSON keys
        /// typed with a Latin C will not match this property.
        /// </summary>
        public int СompletedOrderRestoreRestrictionHours { get; set; }
    }
}
