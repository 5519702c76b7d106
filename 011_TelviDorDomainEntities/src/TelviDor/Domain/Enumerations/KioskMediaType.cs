namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Kind of kiosk media file.
    /// </summary>
    public enum KioskMediaType
    {
        Image = 0,
        Picture = Image,
    }
}
