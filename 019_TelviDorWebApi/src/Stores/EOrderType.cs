/*
 * Lists order origins, numbered implicitly from 0, so CallCenter is the default and
 * ExternalCanceled is 4.
 */
namespace TelviDor.WebApi.Stores
{
    public enum EOrderType
    {
        CallCenter,
        Yandex,
        ExternalCreated,
        ExternalUpdated,
        ExternalCanceled
    }
}
