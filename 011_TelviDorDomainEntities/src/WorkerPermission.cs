/*
 * Assigns one named permission string to a worker.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class WorkerPermission : BaseEntity
    {
        public int WorkerId { get; set; }
        public Worker Worker { get; set; }
        public string Name { get; set; }
    }
}
