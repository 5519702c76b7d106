/*
 * Update result with exactly the created-order fields, so either can be handled as a
 * NoorOrderCreatedResponse.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.Noor
{
    public class NoorOrderUpdatedResponse : NoorOrderCreatedResponse
    { }
}
