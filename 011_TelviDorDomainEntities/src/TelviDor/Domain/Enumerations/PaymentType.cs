namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Kind of a payment method. The built-in methods are stored as 0 cash, 1 card and 2 bank
    /// transfer; the other names the code uses for these are aliases.
    /// </summary>
    public enum PaymentType
    {
        Cash = 0,
        CreditCard = 1,
        FreeBankAccount = 2,
        PayMe = 3,
        UzCard = 4,
        Humo = 5,
        Click = 6,
        Payneteasy = 7,
        Discount = 8,
        Product = 9,
        DeliveryTotal = 10,
        DeliveryDiscount = 11,
        Automatic = 12,

        Card = CreditCard,
        Credit = CreditCard,
        Terminal = CreditCard,
        Cashless = FreeBankAccount,
        NonCash = FreeBankAccount,
    }
}
