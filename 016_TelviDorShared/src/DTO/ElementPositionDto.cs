/*
 * Describes one element placed on a layout: its content, position, size, rotation, stacking order,
 * colors, corner styling, font size and element type.
 */
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class ElementPositionDto
    {
        /// <summary>
        /// Leaves every property at its default, so the object can be filled through property
        /// setters, for example by an object initializer.
        /// </summary>
        public ElementPositionDto()
        {

        }
        /// <summary>
        /// Sets every property except Style and Seats, which keep their defaults, so callers using
        /// this constructor must assign those two separately when they matter.
        /// </summary>
        public ElementPositionDto(string content, double x, double y, double width, double height, double rotation, int zIndex, LayoutElementType elementType, string backgroundColor, string foregroundColor, string borderColor, int cornerRadius, int cornerThickness, int fontSize)
        {
            Content = content;
            X = x;
            Y = y;
            Width = width;
            Height = height;
            Rotation = rotation;
            ZIndex = zIndex;
            BackgroundColor = backgroundColor;
            ForegroundColor = foregroundColor;
            BorderColor = borderColor;
            CornerRadius = cornerRadius;
            CornerThickness = cornerThickness;
            ElementType = elementType;
            FontSize = fontSize;

        }

        public string Content { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Rotation { get; set; }
        public int ZIndex { get; set; }
        /// <summary>
        /// Colors are kept as the given strings; nothing here checks their format.
        /// </summary>
        public string BackgroundColor { get; set; }
        public string ForegroundColor { get; set; }
        public string BorderColor { get; set; }
        public int CornerRadius { get; set; }
        public int CornerThickness { get; set; }
        public int FontSize { get; set; }
        public LayoutElementType ElementType { get; set; }
        public LayoutElementStyle Style { get; set; }
        public int Seats { get; set; }

    }
}
