/*
 * Wraps one SynchronizationType, set through its one constructor and still writable afterwards.
 */
using TelviDor.Shared.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class ChangeSyncTypeDto
    {
        public ChangeSyncTypeDto(SynchronizationType synchronizationType)
        {
            SynchronizationType = synchronizationType;
        }

        public SynchronizationType SynchronizationType { get; set; }
    }
}
