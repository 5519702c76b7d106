/*
 * Generic wrapper reading a payload of type T from the JSON "results" field.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models;

public class ModelForServerRoot<T>
{
    [JsonProperty("results")]
    public T Result { get; set; }
}
