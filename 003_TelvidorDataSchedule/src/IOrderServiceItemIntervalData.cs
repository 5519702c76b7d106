/*
 * Describes the working data of an interval, where id, cost, price, elapsed time, timing step and
 * tariff modification are read-only and the tariff, title and times can be set.
 */
using System;

namespace Telvidor.Data.Schedule
{
	public interface IOrderServiceItemIntervalData
	{
		int Id { get; }
		int TariffId { get; set; }
		decimal Cost { get; }
		decimal Price { get; }
		string Title { get; set; }
		DateTime? EndedAt { get; set; }
		DateTime StartedAt { get; set; }
		TimeSpan ElapsedTime { get; }
		TimeSpan TimingStep { get; }
		
		ITariffModification TariffModification { get; }

		void AddOrUpdateModification(ITariffModification tariffModification);
		void Notify();
		/// <summary>
		/// Takes the clock as an IScheduleDateTime argument so the current time comes from the
		/// caller.
		/// </summary>
		void SetDateTime(IScheduleDateTime scheduleDateTime);
	}
}
