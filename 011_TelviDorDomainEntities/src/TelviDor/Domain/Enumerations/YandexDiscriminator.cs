namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Kind of Yandex order an order detail belongs to, stored as its number.
    /// </summary>
    public enum YandexDiscriminator
    {
    }
}
