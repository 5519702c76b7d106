/*
 * Filter for TV items: four flags select which kinds of order to include, and LastNDays gives the
 * number of days to look back.
 */
namespace TelviDor.Shared.Models
{
    public class GetTvItemsRequest
    {
        public bool GetTableOrder { get; set; }
        public bool GetTakeAwayOrder { get; set; }
        public bool GetDeliverOrder { get; set; }
        public bool GetHallOrder { get; set; }
        public int LastNDays { get; set; }
    }
}
