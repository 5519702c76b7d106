/*
 * IsSuccess is get-only, while Message can be set after the result exists.
 */
namespace TelviDor.Shared.Responses
{
    public interface IResult
    {
        bool IsSuccess { get; }
        string Message { get; set; }
    }
}
