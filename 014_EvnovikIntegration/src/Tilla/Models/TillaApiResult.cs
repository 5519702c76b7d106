/*
 * Generic result envelope; with no attributes, Newtonsoft matches its JSON keys by property name.
 */
using Newtonsoft.Json;

namespace Evnovik.Integration.Tilla.Models;

public class TillaApiResult<T>
{
    public bool Success { get; set; }
    public string? Error { get; set; }
    public int ErrorCode { get; set; }
    public T? Data { get; set; }
}
