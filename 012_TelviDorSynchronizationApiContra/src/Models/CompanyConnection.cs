/*
 * Company id and title, with a flag for whether it is connected.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public class CompanyConnection
    {
        public int Id { get; set; }
        
        public string Title { get; set; }
        
        public bool IsConnected { get; set; }
    }
}
