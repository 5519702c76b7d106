/*
 * Carries a new shift's creation time and the creating worker's id.
 */
using System;

namespace TelviDor.Shared.Request
{
    public class CreateShiftModel
    {
        public DateTime Created { get; set; }
        public int WorkerCreatedId { get; set; }
    }
}
