/*
 * Holds a synchronization Url; Key is the fixed string "SynchronizationOption".
 */
namespace TelviDor.WebApi.Models.Options
{
    public class SynchronizationOption
    {
        public static string Key => "SynchronizationOption";
        public string Url { get; set; }
    }
}
