/*
 * Reply envelope with a success flag and three message fields; the generic form adds a typed Data
 * payload.
 */
namespace TelviDor.VCR.Models
{
    public class TasnifResponse
    {
        public bool Success { get; set; }
        public string Message { get; set; }
        public string MessageRu { get; set; }
        public string MessageLat { get; set; }
    }
    
    public class TasnifResponse<T>: TasnifResponse
    {
        public T Data { get; set; }
    }
}
