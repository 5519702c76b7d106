/*
 * Worker record with identity fields, a percent, a type code, vehicle details and a set of boolean
 * permission flags, each bound to a snake_case JSON key. The flags are plain values; nothing here
 * checks them or ties one to another. Several keys differ from their property names, so a rename
 * must keep the attribute string or the JSON changes.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class WorkerSync : SyncBase
    {
        [JsonProperty("name")]
        public string Name { get; set; }
        [JsonProperty("code")]
        public string Code { get; set; }
        /// <summary>
        /// A whole-number percent, unlike the decimal WorkerPercent on OrderItemSync.
        /// </summary>
        [JsonProperty("percent")]
        public int Percent { get; set; }
        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }
        /// <summary>
        /// The image is carried as Base64 text.
        /// </summary>
        [JsonProperty("image")]
        public string ImageBase64 { get; set; }
        [JsonProperty("is_deleted")]
        public bool IsDeleted { get; set; }
        [JsonProperty("worker_type")]
        public int WorkerType { get; set; }
        [JsonProperty("can_close_shift")]
        public bool CanCloseShift { get; set; }
        [JsonProperty("can_open_shift")]
        public bool CanOpenShift { get; set; }
        [JsonProperty("can_remove_order_item")]
        public bool CanRemoveOrderItem { get; set; }
        /// <summary>
        /// Key can_update_close_income maps to CanUpdateClosedIncome.
        /// </summary>
        [JsonProperty("can_update_close_income")]
        public bool CanUpdateClosedIncome { get; set; }
        [JsonProperty("can_print_order")]
        public bool CanPrintOrder { get; set; }
        [JsonProperty("can_cancel_order")]
        public bool CanCancelOrder { get; set; }
        [JsonProperty("can_complete_order")]
        public bool CanCompleteOrder { get; set; }
        [JsonProperty("can_swap_table")]
        public bool CanSwapTable { get; set; }
        [JsonProperty("can_edit_order_opened_not_myself")]
        public bool CanEditOrderOpenedNotMyself { get; set; }
        [JsonProperty("can_change_service_percentage")]
        public bool CanChangeServicePercentage { get; set; }
        [JsonProperty("can_see_report")]
        public bool CanSeeReport { get; set; }
        [JsonProperty("can_set_tax")]
        public bool CanSetTax { get; set; }

        [JsonProperty("can_create_order_with_debt")]
        public bool CanCreateOrderWithDebt { get; set; }
        /// <summary>
        /// Key can_modify_order_being_order_locked maps to the property as it is spelled here.
        /// </summary>
        [JsonProperty("can_modify_order_being_order_locked")]
        public bool CanModifyOrderBeignOrderLocked { get; set; }
        /// <summary>
        /// Key can_see_settings maps to CanSeeSetting.
        /// </summary>
        [JsonProperty("can_see_settings")]
        public bool CanSeeSetting { get; set; }
        [JsonProperty("have_access_to_workers")]
        public bool HaveAccessToWorkers { get; set; }
        [JsonProperty("have_access_to_order_type_percent")]
        public bool HaveAccessToOrderTypePercent { get; set; }

        /// <summary>
        /// Read and written under the key cat_title, alongside car_plate_number below.
        /// </summary>
        [JsonProperty("cat_title")]
        public string CarTitle { get; set; }
        [JsonProperty("car_plate_number")]
        public string CarPlateNumber { get; set; }
    }
}
