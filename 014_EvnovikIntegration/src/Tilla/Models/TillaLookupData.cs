/*
 * Lookup result that pairs the business with the identified customer; either may be null.
 */
using Newtonsoft.Json;

namespace Evnovik.Integration.Tilla.Models;

public class TillaLookupData
{
    [JsonProperty("business")]
    public TillaBusiness? Business { get; set; }

    [JsonProperty("customer")]
    public TillaCustomer? Customer { get; set; }
}
