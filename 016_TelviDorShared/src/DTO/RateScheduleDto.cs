/*
 * Rate schedule for a timed service: the timing step and mode, an optional minimum duration, and
 * the per-day items that price each time range.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO;

public class RateScheduleDto
{
    public RateScheduleDto()
    {
    }

    /// <summary>
    /// Assigns each argument to the matching property without any checks.
    /// </summary>
    public RateScheduleDto(int id, TimeSpan timingStep, ServiceTimingMode timingMode, TimeSpan? minimumDuration,
        IEnumerable<RateScheduleItemDto> rateScheduleItems)
    {
        Id = id;
        TimingStep = timingStep;
        TimingMode = timingMode;
        MinimumDuration = minimumDuration;
        RateScheduleItems = rateScheduleItems;
    }

    public int Id { get; set; }

    public TimeSpan TimingStep { get; set; }

    public ServiceTimingMode TimingMode { get; set; }

    /// <summary>
    /// Nullable, so a schedule can carry no minimum duration.
    /// </summary>
    public TimeSpan? MinimumDuration { get; set; }

    public IEnumerable<RateScheduleItemDto> RateScheduleItems { get; set; }
}
