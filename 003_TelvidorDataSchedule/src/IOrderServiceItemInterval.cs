/*
 * Describes one interval of an order service item, with a price, optional tariff and tariff
 * modification ids, a start time, an optional completion time and the periods inside it.
 */
using System;
using System.Collections.Generic;

namespace Telvidor.Data.Schedule
{
    public interface IOrderServiceItemInterval
	{
		int Id { get; set; }
		decimal Price { get; set; }
		int? TariffId { get; set; }
		int? TariffModificationId { get; set; }
		DateTime StartedAt { get; set; }
		DateTime? CompletedAt { get; set; }

		IEnumerable<IOrderServicePeriod> Periods { get; set; }
	}
}
