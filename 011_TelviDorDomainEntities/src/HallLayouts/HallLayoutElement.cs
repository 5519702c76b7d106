/*
 * Entity for one element placed on a hall layout. It stores position, size, rotation and stacking
 * order, styling colours, corner and font sizes, and a seat count. A table element links through
 * the optional TableId.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// A table or picture placed on a hall layout. For pictures Content is the stored file.
    /// </summary>
    public class HallLayoutElement : BaseEntity
    {
        public int HallLayoutId { get; set; }
        public HallLayout HallLayout { get; set; }
        /// <summary>
        /// Null for elements that are not tables, such as pictures.
        /// </summary>
        public int? TableId { get; set; }
        public TableModel Table { get; set; }
        public LayoutElementType Type { get; set; }
        public LayoutElementStyle Style { get; set; }
        public int Seats { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// Position and size are doubles in the layout's canvas, whose width and height
        /// HallLayoutSetting holds.
        /// </summary>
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
        /// <summary>
        /// A fresh Guid is assigned to each new instance and, unlike OrderItemBase, it cannot be
        /// null.
        /// </summary>
        public Guid SyncId { get; set; } = Guid.NewGuid();
    }
}
