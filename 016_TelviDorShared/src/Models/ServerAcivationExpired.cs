/*
 * Activation states with fixed integer values: Active 0, AdditionalTimeRemain 1, Expired 2.
 */
namespace TelviDor.Shared.Models
{
    public enum ServerAcivationExpired
    {
        Active=0,
        AdditionalTimeRemain=1,
        Expired=2
    }
}
