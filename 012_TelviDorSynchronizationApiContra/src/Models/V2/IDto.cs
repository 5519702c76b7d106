/*
 * Contract for a record that exposes a read-only Url and an int Id.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public interface IDto
    {
        string Url { get; }
        int Id { get; }
    }
}
