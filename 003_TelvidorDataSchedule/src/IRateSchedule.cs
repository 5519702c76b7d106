/*
 * Describes a cloneable rate schedule holding a timing step, an optional minimum duration and its
 * weekday time-range items.
 */
using System;
using System.Collections.Generic;

namespace Telvidor.Data.Schedule
{
	public interface IRateSchedule : ICloneable
	{
		int Id { get; set; }
		TimeSpan TimingStep { get; set; }
		TimeSpan? MinimumDuration { get; set; }

		IEnumerable<IRateScheduleItem> RateScheduleItems { get; set; }
	}
}
