/*
 * Extends GetServiceDto with a rate schedule; the full constructor passes the shared service
 * fields to the base and then attaches the given schedule.
 */
namespace TelviDor.Shared.DTO;

public class DesktopServiceDto : GetServiceDto
{
    public DesktopServiceDto()
    {
    }

    public DesktopServiceDto(int id, string title, string icps, string barCode, string packageCode, bool isActive,
        bool useServicePercentage, RateScheduleDto rateScheduleDto) : base(id, title, icps, barCode, packageCode, isActive, useServicePercentage)
    {
        RateSchedule = rateScheduleDto;
    }

    public RateScheduleDto RateSchedule { get; set; }
}
