namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Kind of fiscal register device.
    /// </summary>
    public enum VCRType
    {
        Evnovik = 0,
        Russian = 1,
        Smartone = 2,
        Cube = 3,
        EPOS = 4,
        YesPos = 5,
        Sunmi = 6,
        SmartOneOne = Smartone,
    }
}
