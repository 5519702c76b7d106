/*
 * Manages a serial-port link to a relay controller that switches tables on and off with text
 * commands such as TABLE:3:ON. The class is a hosted service, but StartAsync opens nothing: the
 * port opens on the first SendAndWaitAsync call through Start, and StopAsync or Dispose closes it.
 * Replies arrive on the port's DataReceived event, which stores the last line read in _response
 * under _responseLock. SendAndWaitAsync clears that field, writes the command and polls the field,
 * while _sendLock lets only one command wait for an answer at a time.
 */
using System.IO.Ports;
using Telvidor.Application.Common.Options;
using Microsoft.Extensions.Options;

namespace TelviDor.WebApi.Stores;

public class RelayStore : IDisposable, IHostedService
{
    private SerialPort? _port;
    private readonly IOptions<RelayOption> _options;
    private readonly ILogger<RelayStore> _logger;
    private string? _response;
    private readonly object _portLock = new();
    private readonly object _responseLock = new();
    private readonly SemaphoreSlim _sendLock = new(1, 1);
    /// <summary>
    /// Guarded by _portLock; it lets Start return at once while another call is opening the port.
    /// </summary>
    private bool _isConnecting;

    public bool IsOpen => _port is { IsOpen: true };
    public bool IsConfigured => !string.IsNullOrWhiteSpace(_options.Value.ComPort) && _options.Value.BaudRate > 0;

    public RelayStore(IOptions<RelayOption> options, ILogger<RelayStore> logger)
    {
        _options = options;
        _logger = logger;
    }

    public void Start()
    {
        lock (_portLock)
        {
            // A concurrent Start returns without waiting for the open to finish, so its caller may
            // still find the port closed.
            if (_isConnecting)
                return;

            if (!IsConfigured)
            {
                _logger.LogWarning("COM port is not configured");
                return;
            }

            if (_port is { IsOpen: true })
                return; // Already connected, no need to reconnect

            _isConnecting = true;
        }

        // The port is opened outside _portLock, so the two-second wait below does not block other
        // threads that take the lock.
        try
        {
            // Close existing port if any
            ClosePort();
            
            var portName = _options.Value.ComPort;
            var baudRate = _options.Value.BaudRate;
            
            // With NewLine set to LF, WriteLine ends each command with LF and ReadLine splits
            // replies on LF; the two-second timeouts make a blocked read or write throw
            // TimeoutException.
            _port = new SerialPort(portName, baudRate)
            {
                NewLine = "\n",
                ReadTimeout = 2000,
                WriteTimeout = 2000,
                DtrEnable = false,
                RtsEnable = false
            };

            _port.ErrorReceived += Port_ErrorReceived;
            _port.PinChanged += Port_PinChanged;
            _port.DataReceived += Port_DataReceived;

            // Start blocks its calling thread for two seconds after opening, including when it is
            // called from SendAndWaitAsync.
            _port.Open();
            
            // Wait for Arduino to initialize after port open
            Thread.Sleep(2000);
            
            _logger.LogInformation("COM port {ComPort} opened at {BaudRate} baud", portName, baudRate);
        }
        catch (Exception ex)
        {
            // After a failure _port is null again, so the next Start tries to open a fresh port.
            _logger.LogError(ex, "Failed to open COM port {ComPort}", _options.Value.ComPort);
            ClosePort();
        }
        finally
        {
            lock (_portLock)
            {
                // Clearing the flag in finally means a failed open does not block later attempts.
                _isConnecting = false;
            }
        }
    }

    public void Reconnect()
    {
        _logger.LogInformation("Reconnecting to Arduino...");
        // Reconnect closes the port, pauses 500 ms and opens it again through Start, with the same
        // configured name and baud rate.
        ClosePort();
        Thread.Sleep(500);
        Start();
    }

    private void ClosePort()
    {
        if (_port is null)
            return;

        try
        {
            // Handlers are detached before closing, so no event runs against a port that is being
            // disposed.
            _port.ErrorReceived -= Port_ErrorReceived;
            _port.PinChanged -= Port_PinChanged;
            _port.DataReceived -= Port_DataReceived;

            if (_port.IsOpen)
            {
                _port.DiscardInBuffer();
                _port.DiscardOutBuffer();
                _port.Close();
            }

            _port.Dispose();
        }
        catch (Exception e)
        {
            _logger.LogWarning(e, "Error closing COM port");
        }
        finally
        {
            // _port is cleared even when closing throws, so IsOpen reports false afterward.
            _port = null;
        }
    }

    /// <summary>
    /// Reads one line per event and stores it trimmed; a line that SendAndWaitAsync has not yet
    /// collected is overwritten by the next one.
    /// </summary>
    private void Port_DataReceived(object sender, SerialDataReceivedEventArgs e)
    {
        try
        {
            if (_port is null || !_port.IsOpen)
                return;

            var data = _port.ReadLine().Trim();
            _logger.LogDebug("Received from Arduino: {Data}", data);
            
            lock (_responseLock)
            {
                _response = data;
            }
        }
        catch (TimeoutException)
        {
            // Normal - no data available
            _logger.LogDebug("ReadLine timeout in DataReceived handler");
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Error reading from COM port");
        }
    }

    private void Port_PinChanged(object sender, SerialPinChangedEventArgs e)
    {
        _logger.LogDebug("Port pin changed: {EventType}", e.EventType);
    }

    private void Port_ErrorReceived(object sender, SerialErrorReceivedEventArgs e)
    {
        _logger.LogWarning("Port error received: {EventType}", e.EventType);
    }

    public void TurnOn(int table)
    {
        // TurnOn and TurnOff do not start the port or wait for a reply; if the port is closed or
        // the write fails, the problem is only logged.
        SendCommand($"TABLE:{table}:ON");
    }

    public void TurnOff(int table)
    {
        SendCommand($"TABLE:{table}:OFF");
    }

    private void SendCommand(string command)
    {
        try
        {
            if (_port is { IsOpen: true })
            {
                _port.WriteLine(command);
                _logger.LogDebug("Sent command: {Command}", command);
            }
            else
            {
                _logger.LogWarning("Cannot send command - port is not open");
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error sending command: {Command}", command);
        }
    }

    public async Task<string> SendAndWaitAsync(string command)
    {
        // If the port still is not open after Start, the method returns an empty string instead of
        // throwing.
        Start(); // Ensure connection
        
        if (_port is not { IsOpen: true })
        {
            _logger.LogWarning("Port is not open, cannot send command");
            return string.Empty;
        }

        await _sendLock.WaitAsync();
        try
        {
            lock (_responseLock)
            {
                // The old reply is cleared and the input buffer discarded before writing, so a
                // stale line is not taken as the answer to this command.
                _response = null;
            }

            try
            {
                _port.DiscardInBuffer();
                _port.WriteLine(command);
                _logger.LogDebug("Sent command: {Command}", command);
            }
            catch (Exception ex)
            {
                _logger.LogError(ex, "Error writing to port");
                // Write errors are logged and rethrown; finally still releases _sendLock.
                throw;
            }

            // Polls every 50 ms for up to three seconds, about 60 checks, then throws
            // TimeoutException.
            var timeout = TimeSpan.FromSeconds(3);
            var start = DateTime.UtcNow;

            while (DateTime.UtcNow - start < timeout)
            {
                lock (_responseLock)
                {
                    if (_response != null)
                    {
                        var result = _response;
                        _response = null;
                        _logger.LogDebug("Got response: {Response}", result);
                        return result;
                    }
                }

                await Task.Delay(50);
            }

            _logger.LogWarning("Timeout waiting for response to command: {Command}", command);
            throw new TimeoutException($"No response from Arduino for command: {command}");
        }
        finally
        {
            _sendLock.Release();
        }
    }

    public void Dispose()
    {
        ClosePort();
    }

    public Task StartAsync(CancellationToken cancellationToken)
    {
        // Start is lazy - called on first use
        return Task.CompletedTask;
    }

    public Task StopAsync(CancellationToken cancellationToken)
    {
        ClosePort();
        return Task.CompletedTask;
    }
}
