/*
 * Pairs a caller's phone number with the Asterisk device id that reported the call.
 */
namespace TelviDor.Shared.Models
{
    public class AsteriskCallUp
    {
        public string CallerPhoneNumber { get; set; }
        public string AsteriskDeviceId { get; set; }
    }
}
