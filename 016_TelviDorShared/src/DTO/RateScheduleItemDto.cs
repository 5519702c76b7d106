/*
 * One day-of-week time range of a rate schedule, tied to its schedule through RateScheduleId and
 * to a tariff, with the tariff's price and title copied in.
 */
namespace TelviDor.Shared.DTO;

public class RateScheduleItemDto
{
    public RateScheduleItemDto()
    {
    }

    /// <summary>
    /// Copies every argument as given; a Start later than End, or a RateScheduleId that differs
    /// from its parent's, is stored without complaint.
    /// </summary>
    public RateScheduleItemDto(DayOfWeek day, TimeSpan start, TimeSpan end, int rateScheduleId, int tariffId, decimal tariffPrice,
                               string tariffTitle)
    {
        Day = day;
        Start = start;
        End = end;
        RateScheduleId = rateScheduleId;
        TariffId = tariffId;
        TariffPrice = tariffPrice;
        TariffTitle = tariffTitle;
    }

    public DayOfWeek Day { get; set; }
    public TimeSpan Start { get; set; }
    public TimeSpan End { get; set; }
    public int RateScheduleId { get; set; }
    public int TariffId { get; set; }
    public decimal TariffPrice { get; set; }
    public string TariffTitle { get; set; }
}
