/*
 * A success-or-failure result with an integer code and a description; the generic form adds Data.
 * The Ok factories set only Success and leave Code at 0, so Success is the field to test.
 */
namespace TelviDor.VCR.Models.Evnovik
{
    public class EvnovikVCRResult
    {
        public int Code { get; set; }
        public string Description { get; set; }
        public bool Success { get; set; }
        
        public static EvnovikVCRResult Ok()
            => new EvnovikVCRResult {Success = true};
        /// <summary>
        /// Copies Code and Description from another result. A null error gives Code 0 and a null
        /// description.
        /// </summary>
        public static EvnovikVCRResult Fail(EvnovikVCRResult error)
            => new EvnovikVCRResult {Success = false, Code = error?.Code ?? 0, Description = error?.Description};
        
        public static EvnovikVCRResult Fail(int code = 0, string description = null)
            => new EvnovikVCRResult {Success = false, Description = description, Code = code};
    }

    public class EvnovikVCRResult<T> : EvnovikVCRResult
    {
        public T Data { get; set; }
        
        public static EvnovikVCRResult<T> Ok(T data)
            => new EvnovikVCRResult<T> {Success = true, Data = data};
        /// <summary>
        /// Turns a non-generic failure into a typed one. Data keeps its default value, which is
        /// null for reference types.
        /// </summary>
        public static EvnovikVCRResult<T> Fail(EvnovikVCRResult error)
            => new EvnovikVCRResult<T> {Success = false, Code = error?.Code ?? 0, Description = error?.Description};
        
        public static EvnovikVCRResult<T> Fail(int code = 0, string description = null)
            => new EvnovikVCRResult<T> {Success = false, Description = description, Code = code};
    }
}
