/*
 * Gives the shared shape of a stock movement between a sender and a getter: header fields, a typed
 * item list, and two computed properties that turn the raw status and movement_type texts into
 * enums. Derived types fix T to their own item class. Blank or unrecognized texts map to Unknown
 * instead of throwing.
 */
using System;
using System.Collections.Generic;
using TelviDor.Domain.Enumerations;
using Newtonsoft.Json;

namespace TelviDor.Shared.Models
{
    public class MovementResponseBase<T>
    {
        /// <summary>
        /// Has no JsonProperty, so Newtonsoft binds the id key by case-insensitive name.
        /// </summary>
        public int Id { get; set; }

        [JsonProperty("sender_comment")]
        public string CallCenterComment { get; set; }
        [JsonProperty("getter_comment")]
        public string FoodPointComment { get; set; }
        [JsonProperty("getter")]
        public int Getter { get; set; }
        [JsonProperty("sender")]
        public int Sender { get; set; }
        [JsonProperty("movement_type")]
        public string MovementTypeString { get; set; }
        [JsonProperty("status")]
        public string Status { get; set; }
        [JsonProperty("created_at")]
        public DateTime CreatedAt { get; set; }
        /// <summary>
        /// Nullable, so it stays null when accepted_at is missing or null.
        /// </summary>
        [JsonProperty("accepted_at")]
        public DateTime? AcceptedAt { get; set; }
        [JsonProperty("movement_items_objs")]
        public IEnumerable<T> MovementItems { get; set; }

        /// <summary>
        /// Comparisons are ordinal and case-sensitive, so Accepted with a capital letter yields
        /// Unknown. The property is not marked JsonIgnore, so serializing the object writes it too.
        /// </summary>
        public MovementStatus MovementStatus
        {
            get
            {
                if (string.IsNullOrWhiteSpace(Status))
                {
                    return MovementStatus.Unknown;
                }

                if (Status == "created")
                {
                    return MovementStatus.Created;
                }

                if (Status == "accepted")
                {
                    return MovementStatus.Accepted;
                }

                if (Status == "canceled")
                {
                    return MovementStatus.Canceled;
                }

                return MovementStatus.Unknown;
            }
        }

        /// <summary>
        /// Only income and return are recognized. Any other value, including null or whitespace,
        /// becomes Unknown.
        /// </summary>
        public MovementType MovementType
        {
            get
            {
                if (string.IsNullOrWhiteSpace(MovementTypeString))
                {
                    return MovementType.Unknown;
                }

                if (MovementTypeString == "income")
                {
                    return MovementType.Income;
                }

                if (MovementTypeString == "return")
                {
                    return MovementType.Return;
                }

                return MovementType.Unknown;
            }
        }
    }
}
