/*
 * Lists of SyncEntity id and GUID pairs, one for products and one for categories.
 */
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class SyncProductsAndCategories
    {
        public IEnumerable<SyncEntity> Products { get; set; }
        public IEnumerable<SyncEntity> Categories { get; set; }
    }
}
