/*
 * One item line mapped to snake_case JSON keys; Count is a double, so fractional quantities pass
 * through.
 */
using Newtonsoft.Json;

namespace TelviDor.API.Models {
	public class CallCenterOutcomeItemRequest  {
		[JsonProperty( "food_point_id" )]
		public int FoodPointId { get; set; }

		[JsonProperty( "count" )]
		public double Count { get; set; }

		[JsonProperty( "product_id" )]
		public int ProductId { get; set; }
	}
}
