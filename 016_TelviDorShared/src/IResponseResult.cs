/*
 * Contract for operation results: a success flag plus a settable error message.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared;

public interface IResponseResult
{
    bool IsSuccess { get; }
    string Error { get; set; }
}
