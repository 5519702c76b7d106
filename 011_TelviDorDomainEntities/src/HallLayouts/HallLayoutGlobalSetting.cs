/*
 * Settings entity with nine colour strings, three for each table state (empty, has order, busy),
 * covering background, foreground and border brush. NeedSync fulfils INeedSync.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Colours of tables on every hall layout, by table state ("r;g;b").
    /// </summary>
    public class HallLayoutGlobalSetting : BaseEntity, INeedSync
    {
        public string EmptyBackgroundColor { get; set; }
        public string EmptyForegroundColor { get; set; }
        public string EmptyBorderBrushColor { get; set; }
        public string HasOrderBackgroundColor { get; set; }
        public string HasOrderForegroundColor { get; set; }
        public string HasOrderBorderBrushColor { get; set; }
        public string BusyBackgroundColor { get; set; }
        public string BusyForegroundColor { get; set; }
        public string BusyBorderBrushColor { get; set; }
        public bool NeedSync { get; set; }
    }
}
