/*
 * Reports whether a relay controller is configured and whether it is open.
 */
namespace TelviDor.Shared.DTO
{
    public class RelayConrollerStatusDto
    {
        public bool IsConfigured { get; set; }
        public bool IsOpen { get; set; }
    }
}
