/*
 * Result of a Z-report operation: a success flag, error text and an id, all set through the
 * constructor.
 */
namespace TelviDor.VCR.Models
{
    public class ZReportResponse
    {
        public ZReportResponse(bool success, string errorMessage, int id)
        {
            Success = success;
            ErrorMessage = errorMessage;
            Id = id;
        }

        public int Id { get; set; }
        
        public bool Success { get; set; }
        
        public string ErrorMessage { get; set; }
    }
}
