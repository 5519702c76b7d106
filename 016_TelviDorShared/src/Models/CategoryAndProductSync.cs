/*
 * Sync options for categories and products; UpdateImage chooses whether images are refreshed as
 * well.
 */
namespace TelviDor.Shared.Models
{
    public class CategoryAndProductSync
    {
        public bool UpdateImage { get; set; }
    }
}
