/*
 * Holds paging and search text for querying order labels.
 */
namespace TelviDor.Shared.DTO
{
    public class OrderLabelGetQuery
    {
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public string SearchingString { get; set; }
    }
}
