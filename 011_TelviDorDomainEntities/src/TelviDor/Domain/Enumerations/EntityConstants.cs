namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Fixed ids of the payment methods the seed data creates (cash, card, bank transfer,
    /// corporate card). These are built in and cannot be deleted.
    /// </summary>
    public static class EntityConstants
    {
        public static readonly string[] PaymentMethods =
        {
            "59FFAC8D-ACE5-4758-8FB7-6C1F69713C37",
            "3C9889C8-1A85-4172-B3BA-0B0C91F05411",
            "C4AAD2B3-8D99-4BD2-9647-8806136556CF",
            "6A71A746-DF4D-4AE8-8612-5C4A84E39FDC"
        };
    }
}
