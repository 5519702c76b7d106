/*
 * Describes a movement report as nested JSON: a period, its food points, each point's categories,
 * and each category's products with a movement count.
 */
using System;
using System.Collections.Generic;
using TelviDor.Domain.Entities;
using Newtonsoft.Json;

namespace TelviDor.API.Models {
	public class MovementReportResponse {
	   /// <summary>
	   /// Start, End and the unattributed fields bind by their property names.
	   /// </summary>
	   public DateTime Start { get; set; }
	   public DateTime End { get; set; }
		[JsonProperty( "food_points" )]
		public IEnumerable<FoodPointObject> FoodPoints { get; set; }
	}

	public class FoodPointObject {
		public int Id { get; set; }
		public string Address { get; set; }
		public IEnumerable<MovementCategory> Categories { get; set; }
	}

	public class MovementCategory {
		public int Id { get; set; }
		public string Title { get; set; }
		public IEnumerable<MovementProduct> Products { get; set; }
	}

	public class MovementProduct {
		public int Id { get; set; }
		public string Title { get; set; }

		/// <summary>
		/// The JSON key "movement_count" fills Count.
		/// </summary>
		[JsonProperty( "movement_count" )]
		public double Count { get; set; }
	}
}
