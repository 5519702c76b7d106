/*
 * Movement kinds None, Income, Return and Unknown, with fixed values 0 to 3.
 */
namespace TelviDor.Domain.Enumerations
{
    public enum MovementType
    {
        None = 0,
        Income = 1,
        Return = 2,
        Unknown = 3,
    }
}
