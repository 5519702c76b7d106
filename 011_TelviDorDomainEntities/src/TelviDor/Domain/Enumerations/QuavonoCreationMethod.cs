namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// How a Quavono payment request is created.
    /// </summary>
    public enum QuavonoCreationMethod
    {
        Otp = 0,
        CheckoutUrllWithoutPayment = 1,
    }
}
