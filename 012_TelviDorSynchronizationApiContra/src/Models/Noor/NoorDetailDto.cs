/*
 * Shapes one delivery record as plain settable properties: identifiers and status numbers at the
 * top, two NoorDetailStop ends, and price and distance breakdowns in their own classes. None of
 * the nested objects is created by default, so Origin, Destination, Pricing or Distance can each
 * be null after construction or deserialization.
 */
using Newtonsoft.Json;

namespace TelviDor.Synchronization.Api.Contracts.Models.Noor
{
    public class NoorDetailDto
    {
        public int Id { get; set; }
        public string VendorId { get; set; }
        public string Reason { get; set; }
        public int Stage { get; set; }
        public int DisplayId { get; set; }
        public string PaymentType { get; set; }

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
        /// Floor is the only nullable number in a stop, so null leaves the floor unset, which is
        /// distinct from floor 0.
        /// </summary>
        public int? Floor { get; set; }
        public string Comment { get; set; }
        public ClientDto Client { get; set; }
    }

    public class NoorDetailPricing
    {
        /// <summary>
        /// All pricing parts are whole ints, and nothing here adds them up, so Total is carried as
        /// given rather than computed from the other parts.
        /// </summary>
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

}
