/*
 * Generic wrapper that places any value under a single Results property.
 */
namespace TelviDor.WebApi.Models
{
    public class RootModel<T>
    {
        public T Results { get; set; }
    }
}
