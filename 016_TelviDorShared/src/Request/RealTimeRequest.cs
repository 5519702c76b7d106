/*
 * Result message with a success flag, error message, error code and entity id; the generic
 * subclass adds a Value payload. Create builds a message from a Result of a BaseEntity, copying
 * its status, message and code.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Shared.Responses;

namespace TelviDor.Shared.Request
{
    public class RealTimeRequest
    {
        public RealTimeRequest(bool sucess, string errorMessage, int errorCode, int id = 0)
        {
            Success = sucess;
            ErrorMessage = errorMessage;
            ErrorCode = errorCode;
            Id = id;
        }

        public bool Success { get; set; }
        public string ErrorMessage { get; set; }
        public int ErrorCode { get; set; }
        public int Id { get; set; }

        /// <summary>
        /// Reads data.Value only when IsSuccess is true, so a failed result gives Id 0.
        /// </summary>
        public static RealTimeRequest Create<T>(Result<T> data) where T : BaseEntity =>
            new RealTimeRequest(data.IsSuccess,
                data.Message, data.ErrorCode,
                data.IsSuccess ? data.Value.Id : 0);
    }

    public class RealTimeRequest<T> : RealTimeRequest
    {
        /// <summary>
        /// Passes status fields to the base class; id defaults to 0 when it is omitted.
        /// </summary>
        public RealTimeRequest(T value, bool sucess, string errorMessage, int errorCode, int id = 0) : base(sucess,
            errorMessage, errorCode, id)
        {
            Value = value;
        }

        public T Value { get; set; }
    }
}
