/*
 * Sets table colors as strings: background, foreground and border brush for each of three states
 * (busy, empty and has-order), nine values in all.
 */
namespace TelviDor.Shared.DTO
{
    public class UpdateLayoutGlobalSettingDto
    {
        public string BusyBackgroundColor { get; set; }
        public string EmptyBackgroundColor { get; set; }
        public string HasOrderBackgroundColor { get; set; }
        public string BusyForegroundColor { get; set; }
        public string EmptyForegroundColor { get; set; }
        public string HasOrderForegroundColor { get; set; }
        public string BusyBorderBrushColor { get; set; }
        public string EmptyBorderBrushColor { get; set; }
        public string HasOrderBorderBrushColor { get; set; }
    }
}
