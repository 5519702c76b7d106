namespace TelviDor.Domain.Enumerations
{
    /// <summary>
    /// Which message a template is for (one template per type).
    /// </summary>
    public enum SmsTemplateType
    {
        ClientSendInformation = 0,
        CourierSendInformation = 1,
        OrderReceived = 2,
        InformationOfOrderIsCompleted = 3,
    }
}
