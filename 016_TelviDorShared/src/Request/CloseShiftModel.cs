/*
 * Identifies the shift to close, the closing time and the closing worker.
 */
using System;

namespace TelviDor.Shared.Request
{
    public class CloseShiftModel
    {
        public int ShiftId { get; set; }
        public DateTime Closed { get; set; }
        public int ClosedWorkerId { get; set; }
    }
}
