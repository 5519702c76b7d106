/*
 * Newtonsoft models for one SMS entry: recipient, message id, sender, text and an optional error
 * block.
 */
using Newtonsoft.Json;

namespace Evnovik.Integration.PlayMobile.Models;

public class SmsMessageDto
{
    [JsonProperty("recipient")]
    public string Recipient { get; set; }
    
    /// <summary>
    /// The service's keys are hyphenated, so these attribute names are needed for the JSON keys to
    /// match.
    /// </summary>
    [JsonProperty("message-id")]
    public string MessageId { get; set; }
    
    [JsonProperty("sms")]
    public SmsDto Sms { get; set; }
    
    [JsonProperty("error")]
    public ErrorResponse Error { get; set; }
}

public class SmsDto
{
    [JsonProperty("originator")]
    public string Originator { get; set; }
    
    [JsonProperty("content")]
    public SmsContent Content { get; set; }
}

public class SmsContent
{
    [JsonProperty("text")]
    public string Text { get; set; }
}

public class ErrorResponse
{
    /// <summary>
    /// Also hyphenated on the wire; if the key is missing, Code deserializes as 0.
    /// </summary>
    [JsonProperty("error-code")]
    public int Code { get; set; }
    
    [JsonProperty("error-description")]
    public string Description { get; set; }
}
