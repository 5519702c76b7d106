namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Built-in unit a unit type stands for; 0 is a unit the user made.
    /// </summary>
    public enum SystemUnitType
    {
        None = 0,
        KG = 1,
        Unit = 2,
        System = 3,
        Kg = KG,
    }
}
