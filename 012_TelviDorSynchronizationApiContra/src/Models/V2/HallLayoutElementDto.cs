using System;

namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    /// <summary>
    /// One element of a hall layout. Type is the LayoutElementType number, and a table element
    /// points at its table by TableSyncId.
    /// </summary>
    public class HallLayoutElementDto
    {
        public Guid SyncId { get; set; }
        public Guid? TableSyncId { get; set; }
        public int Type { get; set; }
        public string Content { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Rotation { get; set; }
        public int ZIndex { get; set; }
        public string BackgroundColor { get; set; }
        public string ForegroundColor { get; set; }
        public string BorderColor { get; set; }
        public int CornerRadius { get; set; }
        public int CornerThickness { get; set; }
        public int FontSize { get; set; }
    }
}
