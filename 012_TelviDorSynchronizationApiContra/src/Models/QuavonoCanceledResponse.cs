/*
 * Response type with no members, so it carries no data.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class QuavonoCanceledResponse
    {
        
    }
}
