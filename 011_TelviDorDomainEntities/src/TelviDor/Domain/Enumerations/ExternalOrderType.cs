namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Where an order came from. 0 is the register's own order, 1 an order that came through
    /// synchronization from the website, 3 a Yandex order.
    /// </summary>
    public enum ExternalOrderType
    {
        NonExternalOrder = 0,
        Website = 1,
        CallCenter = 2,
        Yandex = 3,
        Glovo = 4,
        Local = 5,
        Qids = 6,
        Jowi = 7,
        Phone = 8,
        UaposOrder = 9,
        Korone = 10,
        WriteOff = 11,
        None = NonExternalOrder,
        Telvidor = Website,
        Synchronization2 = Website,
        Yandex3 = Yandex,
    }
}
