/*
 * Pair of inventory snapshots, Current and Previous, so a change can be expressed with both
 * states.
 */
namespace Telvidor.Application.Contract.Models
{
    public class SynchronizationInventoryUpdate
    {
        public SynchronizationInventory Current
        {
            get;
            set;
        }

        public SynchronizationInventory Previous
        {
            get;
            set;
        }
    }
}
