namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Subscription plan of the installation, in the order the tariff names are read; the number is
    /// kept with the device counts. A plan that cannot be read counts as None.
    /// </summary>
    public enum SubscriptionPlan
    {
        None = 0,
        Start = 1,
        Standart = 2,
        Pro = 3,
        Legacy = 4,
        Enterprise = 5,
        Advanced = 6,
        Standard = Standart,
        Free = None,
        General = None,
    }
}
