/*
 * Extends PaginationObject with page position and navigation: current page, page size, next and
 * previous page strings, and flags for whether each exists.
 */
using TelviDor.Domain.Entities.DTO;

namespace TelviDor.Shared.Models
{
    public class PaginationObjectEx<TModel> : PaginationObject<TModel>
    {
        public int CurrentPage { get; set; }
        public int PageSize { get; set; }
        public string NextPage { get; set; }
        public string PreviousPage { get; set; }
        public bool HasNextPage { get; set; }
        public bool HasPreviousPage { get; set; }
    }
}
