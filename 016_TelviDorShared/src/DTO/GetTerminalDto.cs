/*
 * Terminal view with device, OS, update and login data, plus per-notification opt-in flags and a
 * display label built from two fields. TerminalLimitDto pairs an allowed count with a used count.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using System;

namespace TelviDor.Shared.DTO;

public class GetTerminalDto
{
    public int Id { get; set; }
    public string Title { get; set; }
    public string Token { get; set; }
    public string DeviceName { get; set; }
    public string DisplayShortName { get; set; }
    public string LastIpAddress { get; set; }
    /// <summary>
    /// Non-null, while LastLoginAt is nullable for a terminal that has never logged in.
    /// </summary>
    public DateTime LastActiveAt { get; set; }
    public DateTime? LastLoginAt { get; set; }
    public bool IsActive { get; set; }
    public decimal Balance { get; set; }
    public string ConnectionId { get; set; }
    public bool AcceptPreOrderNotification { get; set; }
    public bool AcceptQuavonoPaymentNotification { get; set; }
    public bool AcceptAwaitingTableOrderNotification { get; set; }
    public bool AcceptDeliveryAggregatorNotification { get; set; }
    public OSFamily OSFamily { get; set; }
    public TerminalUpdateStage UpdateStage { get; set; }
    public TerminalDeviceType DeviceType { get; set; }
    public string Version { get; set; }
    public string OSName { get; set; }
    public string LastLoginWorkerName { get; set; }
    public bool UsingKDS { get; set; }
    /// <summary>
    /// Joins with a slash: short name "K1" and title "Kitchen" give "K1/Kitchen". C# treats a null
    /// string as empty here, so a null short name gives "/Kitchen".
    /// </summary>
    public string ShortNameAndTitle => DisplayShortName + "/" + Title;
}

public class TerminalLimitDto
{
    /// <summary>
    /// Nothing here checks that usingCount stays at or below allowedCount.
    /// </summary>
    public TerminalLimitDto(int allowedCount, int usingCount)
    {
        AllowedCount = allowedCount;
        UsingCount = usingCount;
    }

    public int AllowedCount { get; set; }
    public int UsingCount { get; set; }
}
