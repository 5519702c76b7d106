/*
 * Carries the state of the last label update: whether one exists, when and by whom it was
 * requested, how many products it checked and changed, whether it completed, and any error. It
 * also says whether a new update may be requested.
 */
using System;

namespace TelviDor.API.Interfaces
{
    public class LabelUpdateStatusDto
    {
        public bool HasPreviousUpdate { get; set; }
        public DateTime? LastUpdateAt { get; set; }
        public string RequestedByWorkerName { get; set; }
        public int TotalProductsChecked { get; set; }
        public int TotalProductsChanged { get; set; }
        public bool IsCompleted { get; set; }
        public string ErrorMessage { get; set; }
        
        /// <summary>
        /// Можно ли запросить новое обновление
        /// </summary>
        public bool CanRequestUpdate { get; set; }
    }
}
