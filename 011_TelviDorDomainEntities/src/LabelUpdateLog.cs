using TelviDor.Domain.Entities.Common;
using System;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// One run of the product label check: who asked, how many products were checked and changed
    /// (ChangedProductIds as JSON), and the error if it failed.
    /// </summary>
    public class LabelUpdateLog : BaseEntity
    {
        public DateTime RequestedAt { get; set; }
        public int RequestedByWorkerId { get; set; }
        public Worker RequestedByWorker { get; set; }
        public bool IsCompleted { get; set; }
        public int TotalProductsChecked { get; set; }
        public int TotalProductsChanged { get; set; }
        public string ChangedProductIds { get; set; }
        public string ErrorMessage { get; set; }
    }
}
