/*
 * Serializable printer setting whose View maps to the JSON name "view". ViewKey holds that same
 * name, and Key holds the setting's name.
 */
using Newtonsoft.Json;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class PrinterSettingOption
    {
        [JsonProperty("view")]
        public string View { get; set; }
        public static string Key = "PrinterSetting";
        public static string ViewKey = "view";
    }
}
