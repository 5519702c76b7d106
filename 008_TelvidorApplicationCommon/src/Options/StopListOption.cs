/*
 * Stop-list settings: a notification flag plus integer Interval and Throttle values, stored under
 * the Key name.
 */
namespace Telvidor.Application.Common.Options
{
    public class StopListOption
    {
        public static string Key => "StopListOption";
        public bool NotifyWebEvnovik { get; set; }
        public int Interval { get; set; }
        public int Throttle { get; set; }
    }
}
