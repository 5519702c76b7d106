/*
 * Settable pair of an entity id and a worker id, with no other data.
 */
using TelviDor.Domain.Entities;

namespace Telvidor.Application.Contract.Models
{
    public class SynchronizationCancel
    {
        public int EntityId
        {
            get;
            set;
        }

        public int WorkerId
        {
            get;
            set;
        }
    }
}
