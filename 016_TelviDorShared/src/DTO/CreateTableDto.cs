/*
 * Carries a table's title, priority and hall, a UseRange flag with From and To bounds, a channel
 * id and an optional service id.
 */
namespace TelviDor.Shared.DTO
{
    public class CreateTableDto
    {
        public string Title { get; set; }

        public int Priority { get; set; }

        public int HallId { get; set; }

        public bool UseRange { get; set; }

        public int From { get; set; }

        public int To { get; set; }
        public int ChannelId { get; set; }
        /// <summary>
        /// Nullable, so null stores no service id, which is distinct from 0.
        /// </summary>
        public int? ServiceId { get; set; }
    }
}
