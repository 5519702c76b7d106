/*
 * Tracks devices connected right now, one entry per terminal token, each holding the terminal, its
 * connection id and its device type; being in the dictionary is what counts as online.
 */
using System.Collections.Concurrent;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;

namespace TelviDor.WebApi.Stores;

public class DeviceStore
{
    public ConcurrentDictionary<string, DeviceDataDto> Devices { get; set; } = new();

    public void AddNewDevice(AppDeviceType appDeviceType,string  connectionId,Terminal terminal)
    {
        var deviceData = new DeviceDataDto(terminal,connectionId,appDeviceType);

        // Adding a terminal that already has an entry replaces it, so the newest connection id
        // wins.
        Devices.AddOrUpdate(terminal.Token, deviceData, (old,_new)=>deviceData);
    }

    public void RemoveDevice(string terminalToken)
    {
        Devices.TryRemove(terminalToken,out _);
    }

    /// <summary>
    /// Scans every stored device on each call and counts those of the given type.
    /// </summary>
    public int GetDeviceCount(AppDeviceType appDeviceType) => Devices.Values.Count(t => t.AppDeviceType == appDeviceType);

    public bool CurrentTerminalIsOnline(string terminalToken) => Devices.ContainsKey(terminalToken);
}

public class DeviceDataDto
{
    public DeviceDataDto(Terminal terminal, string connectionId, AppDeviceType appDeviceType)
    {
        Terminal = terminal;
        AppDeviceType = appDeviceType;
        ConnectionId = connectionId;
    }

    public string ConnectionId { get; set; }
    public Terminal Terminal { get; set; }
    public AppDeviceType AppDeviceType { get; set; }
}
