/*
 * Describes an order at the delivery aggregator: its id, vendor id, reason, stage, payment type
 * and display id, plus origin and destination stops, pricing and distances. Each stop may carry
 * client contact details. NoorDetailPricing and NoorDetailDistance use whole integers throughout,
 * unlike the decimal prices in the evaluation response.
 */
namespace TelviDor.Shared.DTO
{
    public class NoorOrderDto
    {
        public int Id { get; set; }
        public string VendorId { get; set; }
        public string Reason { get; set; }
        public int Stage { get; set; }
        public string PaymentType { get; set; }
        /// <summary>
        /// This is an int here, while the status-change DTO carries DisplayId as a string.
        /// </summary>
        public int DisplayId { get; set; }

        public NoorDetailStop Origin { get; set; }
        public NoorDetailStop Destination { get; set; }
        public NoorDetailPricing Pricing { get; set; }
        public NoorDetailDistance Distance { get; set; }
    }

    public class NoorDetailStop
    {
        public string Id { get; set; }
        public string Address { get; set; }
        public string Entrance { get; set; }
        public string DoorPhone { get; set; }
        public string Apartment { get; set; }
        /// <summary>
        /// Nullable, so a missing floor stays null instead of becoming 0.
        /// </summary>
        public int? Floor { get; set; }
        public string Comment { get; set; }
        public NoorClientDetailDto Client { get; set; }
    }

    public class NoorDetailPricing
    {
        public int Total { get; set; }
        public int Products { get; set; }
        public int Order { get; set; }
        public int DeadHead { get; set; }
        public int AdditionalFixedPrice { get; set; }
        public int DoorToDoor { get; set; }
        public int WaitPrice { get; set; }
    }

    public class NoorDetailDistance
    {
        public int Order { get; set; }
        public int DeadHead { get; set; }
        public int InitialDeadHeadDistance { get; set; }
    }

    public class NoorClientDetailDto
    {
        public string Phone { get; set; }
        public string Name { get; set; }
    }
}
