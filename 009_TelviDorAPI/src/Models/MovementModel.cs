/*
 * Maps movement records exchanged as snake_case JSON. MovementModelBase holds the shared fields
 * and the item list, and turns the raw status and type strings into enums on every read.
 * MovementResponse adds a title that is kept out of JSON.
 */
using System;
using System.Collections.Generic;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Enumerations;
using Newtonsoft.Json;

namespace TelviDor.API.Models {
    public class MovementModelBase {
        public int Id { get; set; }
        /// <summary>
        /// The C# names differ from the JSON keys: "sender_comment" fills CallCenterComment and
        /// "getter_comment" fills FoodPointComment.
        /// </summary>
        [JsonProperty( "sender_comment" )] public string CallCenterComment { get; set; }
        [JsonProperty( "getter_comment" )] public string FoodPointComment { get; set; }
        [JsonProperty( "getter" )] public int Getter { get; set; }
        [JsonProperty( "sender" )] public int Sender { get; set; }

        [JsonProperty( "movement_type" )]
        public string MovementTypeString { get; set; }

        [JsonProperty( "status" )]
        public string Status { get; set; }
            
        [JsonProperty( "created_at" )] public DateTime Created { get; set; }
        [JsonProperty( "accepted_at" )] public DateTime? AcceptedAt { get; set; }

        /// <summary>
        /// Computed from Status with an exact, case-sensitive match. For example, "accepted" gives
        /// Accepted, but "Accepted" gives None, as do null, blank and unknown values. It has no
        /// setter, so JSON never fills it.
        /// </summary>
        public MovementStatus MovementStatus {
            get {
                if( string.IsNullOrWhiteSpace( Status ) ) return MovementStatus.None;

                if( Status == "created" ) return MovementStatus.Created;

                if( Status == "accepted" ) return MovementStatus.Accepted;

                if( Status == "canceled" ) return MovementStatus.Canceled;

                return MovementStatus.None;
            }
        }

        /// <summary>
        /// Uses the same matching as MovementStatus: "income" and "return" map to their members,
        /// and any other text maps to None.
        /// </summary>
        public MovementType MovementType {
            get {
                if( string.IsNullOrWhiteSpace( MovementTypeString ) ) return MovementType.None;

                if( MovementTypeString == "income" ) return MovementType.Income;

                if( MovementTypeString == "return" ) return MovementType.Return;

                return MovementType.None;
            }
        }

        [JsonProperty( "movement_items_objs" )]
        public IEnumerable<MovementItem> Movements { get; set; }
    }

    public class MovementRequest : MovementModelBase {
    }

    public class MovementResponse : MovementModelBase {
        /// <summary>
        /// Ignored by Newtonsoft.Json in both directions, so it stays null after deserialization
        /// until code sets it.
        /// </summary>
        [ JsonIgnore ]
        public string FoodPointTitle { get; set; }
    }

    public class MovementItem {
        [JsonProperty( "id" )] public int Id { get; set; }

        [JsonProperty( "count" )] public double Count { get; set; }

        [JsonProperty( "product" )] public int ProductId { get; set; }
    }
}
