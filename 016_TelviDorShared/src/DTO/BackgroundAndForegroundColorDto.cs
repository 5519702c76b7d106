/*
 * Pairs a background and a foreground color string with an id and an order type.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.DTO
{
    public class BackgroundAndForegroundColorDto
    {
        /// <summary>
        /// Lets the object be created empty and filled later through its setters, beside the
        /// constructor that fills every field.
        /// </summary>
        public BackgroundAndForegroundColorDto()
        {
        }

        public BackgroundAndForegroundColorDto(int id,
                                               string background,
                                               string foreground,
                                               OrderType orderType)
        {
            Id = id;
            Background = background;
            Foreground = foreground;
            OrderType = orderType;
        }

        public int Id { get; set; }
        /// <summary>
        /// Colors are free strings, and no format is checked here.
        /// </summary>
        public string Background { get; set; }

        public string Foreground { get; set; }

        public OrderType OrderType { get; set; }
    }
}
