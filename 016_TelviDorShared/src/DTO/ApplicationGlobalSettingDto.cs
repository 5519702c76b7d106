/*
 * Carries the synchronization type, the application type and whether cash back may be used.
 */
using TelviDor.Shared.Enumerations;

namespace TelviDor.Shared.DTO
{
    public class ApplicationGlobalSettingDto
    {
        public SynchronizationType SynchronizationType { get; set; }

        public ApplicationType ApplicationType { get; set; }
        public bool CanUseCashBack { get; set; }
    }
}
