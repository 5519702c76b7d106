/*
 * JSON wrapper holding only a cashback token under "token".
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Models;

public class CashbackToken
{
    [JsonProperty("token")]
    public string Token { get; set; }
}
