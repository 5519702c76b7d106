/*
 * Loyalty provider kinds with fixed values 0, 1 and 2.
 */
namespace TelviDor.Domain.Enumerations
{
    public enum LoyaltyProviderType
    {
        Evnovik = 0,
        Tilla = 1,
        ExternalTilla = 2,
    }
}
