/*
 * Describes a period with an id, a start time and an optional end time.
 */
using System;

namespace Telvidor.Data.Schedule
{
    public interface IOrderServicePeriod
    {
		int Id { get; set; }

		DateTime StartedAt { get; set; }

		DateTime? EndedAt { get; set; }
    }
}
