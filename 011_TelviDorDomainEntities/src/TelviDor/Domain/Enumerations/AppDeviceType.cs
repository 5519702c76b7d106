namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Kind of app a device runs; the allowed count is kept per kind. Desktop registers (POS) count
    /// as Waiter devices and mobile ones as Courier devices.
    /// </summary>
    public enum AppDeviceType
    {
        Waiter = 1,
        Courier = 2,
        KDS = 3,
        Account = 4,
        POS = Waiter,
        Mobile = Courier,
    }
}
