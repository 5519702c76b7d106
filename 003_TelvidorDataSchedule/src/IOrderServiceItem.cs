/*
 * Describes a service item on an order, with a service id, an optional time limit, a timing step,
 * a started flag and a set of intervals.
 */
using System;
using System.Collections.Generic;

namespace Telvidor.Data.Schedule
{
    public interface IOrderServiceItem
    {
		int Id { get; set; }
		int ServiceId { get; set; }
		TimeSpan? TimeLimit { get; set; }
		TimeSpan TimingStep { get; set; }
		bool IsStarted { get; set; }

		IEnumerable<IOrderServiceItemInterval> Intervals { get; set; }
    }
}
