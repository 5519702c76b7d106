/*
 * Holds nine color strings: one background, one foreground and one border color for each of the
 * busy, empty and has-order states. The strings pass through as given, with no parsing or format
 * check.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class HallLayoutGlobalSettingDto : IDto
    {
        public int Id { get; set; }
        public string BusyBackgroundColor { get; set; }
        public string EmptyBackgroundColor { get; set; }
        public string HasOrderBackgroundColor { get; set; }
        public string BusyForegroundColor { get; set; }
        public string EmptyForegroundColor { get; set; }
        public string HasOrderForegroundColor { get; set; }
        public string BusyBorderBrushColor { get; set; }
        public string EmptyBorderBrushColor { get; set; }
        public string HasOrderBorderBrushColor { get; set; }
        public string Url => "halllayout/setting";
    }
}
