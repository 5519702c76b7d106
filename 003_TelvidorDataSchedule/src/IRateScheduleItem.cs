/*
 * Describes one schedule entry linking a weekday and a start-to-end time of day to a tariff's id,
 * price and title.
 */
using System;

namespace Telvidor.Data.Schedule
{
	public interface IRateScheduleItem
	{
		DayOfWeek Day { get; set; }
		TimeSpan Start { get; set; }
		TimeSpan End { get; set; }
		int RateScheduleId { get; set; }
		int TariffId { get; set; }
		decimal TariffPrice { get; set; }
		string TariffTitle { get; set; }
	}
}
