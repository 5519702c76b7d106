/*
 * Exposes a current time through the read-only Now property for any implementation to supply.
 */
using System;

namespace Telvidor.Data.Schedule
{
	public interface IScheduleDateTime
	{
		DateTime Now { get; }
	}
}
