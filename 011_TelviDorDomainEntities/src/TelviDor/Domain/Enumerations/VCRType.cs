namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Kind of fiscal register. 0 is the Regos (Cube) register, which settings had before the type
    /// was stored.
    /// </summary>
    public enum VCRType
    {
        Cube = 0,
        Evnovik = 1,
        Smartone = 2,
        EPOS = 3,
        YesPos = 4,
        Sunmi = 5,
        Russian = 6,
        SmartOneOne = Smartone,
    }
}
