/*
 * JSON shape of a cashback token, amount and phone number; Cashback maps to "amount".
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models;

public class CashbackAndToken
{
    [JsonProperty("token")]
    public string Token { get; set; }

    [JsonProperty("amount")]
    public decimal Cashback { get; set; }

    [JsonProperty("phone_number")]
    public string PhoneNumber { get; set; }
}
