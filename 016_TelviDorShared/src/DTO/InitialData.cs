/*
 * Start-up bundle for a client: terminal data, synchronization and application types, settings,
 * and lists of delivery prices, combo items, payment methods, services and delete reasons.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.Enumerations;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class InitialData
    {
        public TerminalDataDto Terminal { get; set; }
        public SynchronizationType SynchronizationType { get; set; }
        public ApplicationType ApplicationType { get; set; }
        public VCRSetting VCRSetting { get; set; }
        public ApplicationMainSettingDto ApplicationSetting { get; set; }
        public GetHallLayoutGlobalSettingDto HallLayoutSetting { get; set; }
        /// <summary>
        /// None of the collections is initialized here, so each stays null unless set.
        /// </summary>
        public IEnumerable<DeliveryPrice> DeliveryPrices { get; set; }
        public IEnumerable<ProductComboItemDto> ComboItems { get; set; }
        public IEnumerable<GetPaymentMethodDto> PaymentMethods { get; set; }
        public IEnumerable<DesktopServiceDto> Services { get; set; }
        public IEnumerable<GetCancelReasonDisplayDto> DeleteReasons { get; set; }
    }
}
