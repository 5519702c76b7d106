/*
 * JSON form of a cashback return: phone number and the amount, serialized under "amount".
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models;

public class ReturnCashback
{
    [JsonProperty("phone_number")]
    public string PhoneNumber { get; set; }

    [JsonProperty("amount")]
    public decimal CashbackAmount { get; set; }
}
