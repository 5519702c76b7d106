/*
 * Lists the shapes a synchronization model can take: none, a single object or an array.
 */
namespace TelviDor.WebApi.Builders
{
    public enum SynchronizationModelType
    {
        None = 0,
        Object = 1,
        Array = 2
    }
}
