/*
 * Holds application settings as plain auto-properties with no logic, so every value comes from
 * whoever creates or fills the object. A freshly constructed instance has the three order-kind
 * switches and the call-center phone option set to true and PrintCount set to 1. All other bools
 * start false.
 */
using TelviDor.WPF.Models.ViewModels;
using System.Collections.Generic;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class AppSetting
    {
        /// <summary>
        /// The four collections and the nested setting objects start as null, so code that reads
        /// them must handle null when nothing was assigned.
        /// </summary>
        public IEnumerable<ComboProduct> ComboProducts { get; set; }
        public IEnumerable<int> ProductGroupIds { get; set; }
        public IEnumerable<int> PrintedProductIds { get; set; }
        public IEnumerable<int> ProductIds { get; set; }
        /// <summary>
        /// These three default to true, unlike the other bools, so they stay on unless a loaded
        /// value turns them off.
        /// </summary>
        public bool ShowTableOrder { get; set; } = true;
        public bool ShowDeliverOrder { get; set; } = true;
        public bool ShowTakeAwayOrder { get; set; } = true;
        public bool CompleteOrderWithoutConfirmation { get; set; }
        public OrderCompleteSettingCollection OrderCompleteSettingCollection { get; set; }
        public CategorySetting CategorySetting { get; set; }
        // if true - order will Complete when click to kitchen button
        public bool CompleteOrderWhenClickToKitchenButton { get; set; }
        /// <summary>
        /// Defaults to 1 rather than the int default of 0.
        /// </summary>
        public int PrintCount { get; set; } = 1;
        public bool UnionTakeAwayAndDeliverOrder { get; set; }
        public bool ShowAllOrdersListView { get; set; }
        public bool ShowOrderedProductsListView { get; set; }
        public bool ShowHallOrder { get; set; }
        public bool FullScreen { get; set; }
        public bool UseBarCodePrinter { get; set; }
        /// <summary>
        /// Stays null unless assigned, and nothing here ties it to UseBarCodePrinter being true.
        /// </summary>
        public string BarCodePrinterAddress { get; set; }
        public string Localization { get; set; }
        public bool ShowAlertIcon { get; set; }
        public bool MinimizedCategoryVersion { get; set; }
        public bool MinimizedProductVersion { get; set; }
        public bool ShowOrdersDeliverAttachingList { get; set; }
        public bool ShowServicePercentageInTable { get; set; }
        public bool ShowCustomerPhoneNumberWhilePrintitngCallCenterOrder { get; set; } = true;
        public bool ShowOrderCompleteConfirmViewAfterRegosFailed { get; set; }
        public bool NotifyInRealTimeOrderChanging { get; set; }
        public bool ShowRealTimeOrderView { get; set; }
        public HeaderDisplay HeaderDisplay { get; set; }
        public BarCodePrinterSetting BarCodePrinterSetting { get; set; }
        public bool PrintCallCenterOrder { get; set; }
        public AutoNavigateTableMethod AutoNavigateTableMethod { get; set; }
    }
}
