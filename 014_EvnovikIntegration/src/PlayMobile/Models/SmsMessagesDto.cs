/*
 * Wraps the SMS entries under a single "messages" key for one batched request.
 */
using System.Collections.Generic;
using Newtonsoft.Json;

namespace Evnovik.Integration.PlayMobile.Models;

public class SmsMessagesDto
{
    [JsonProperty("messages")]
    public List<SmsMessageDto> Messages { get; set; }
}
