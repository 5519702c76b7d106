/*
 * Switches numbered relay channels on and off by sending text commands through RelayStore and
 * comparing the reply, and offers a ping check. TurnOnAsync and TurnOffAsync skip non-positive ids
 * or an unconfigured store, then hold a one-slot semaphore while SendWithRetryAsync makes up to
 * three attempts, reconnecting the store after a timeout or error. A channel's entry in
 * _channelStates changes only on an exact matching reply, and failures are logged rather than
 * thrown to the caller.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using TelviDor.WebApi.Stores;
using Telvidor.Application.Contract.Services;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Services.RelayService;

public class RelayService : IRelayService
{
    private readonly RelayStore _relayStore;
    private readonly ILogger<RelayService> _logger;
    /// <summary>
    /// One slot, so only one on or off command, with all its retries, runs at a time across
    /// callers.
    /// </summary>
    private readonly SemaphoreSlim _semaphore = new(1, 1);
    /// <summary>
    /// Last confirmed state per channel, true for on; a channel gets an entry only after a matching
    /// reply.
    /// </summary>
    private readonly ConcurrentDictionary<int, bool> _channelStates = new();
    private const int MaxRetries = 3;

    public RelayService(RelayStore relayStore, ILogger<RelayService> logger)
    {
        _relayStore = relayStore;
        _logger = logger;
    }

    public async Task TurnOnAsync(int channelId)
    {
        // These early returns send nothing and log nothing.
        if (channelId <= 0)
            return;
        
        if (!_relayStore.IsConfigured)
            return;

        await _semaphore.WaitAsync();
        try
        {
            // For channel 3 the command is TABLE:3:ON, and only the exact reply OK:3:ON counts as
            // success.
            var command = $"TABLE:{channelId}:ON";
            var expectedResponse = $"OK:{channelId}:ON";
            
            var response = await SendWithRetryAsync(command, expectedResponse);
            // SendWithRetryAsync returns either the expected text or an empty string, so this test
            // separates success from all attempts failing.
            if (response == expectedResponse)
            {
                _channelStates[channelId] = true;
                _logger.LogInformation("Relay channel {ChannelId} turned ON", channelId);
            }
            else
            {
                _logger.LogWarning("Failed to turn ON channel {ChannelId}. Response: {Response}", channelId, response);
            }
        }
        catch (Exception ex)
        {
            // SendWithRetryAsync catches its own send errors, so what reaches here comes from its
            // handlers, such as a throwing Reconnect.
            _logger.LogError(ex, "Error turning ON channel {ChannelId}", channelId);
        }
        finally
        {
            // Released in finally so a failure never leaves the slot held and blocks every later
            // command.
            _semaphore.Release();
        }
    }

    public async Task TurnOffAsync(int channelId)
    {
        if (channelId <= 0)
            return;
        
        if (!_relayStore.IsConfigured)
            return;

        await _semaphore.WaitAsync();
        try
        {
            // Mirrors TurnOnAsync: channel 3 sends TABLE:3:OFF, expects OK:3:OFF and records false
            // on success.
            var command = $"TABLE:{channelId}:OFF";
            var expectedResponse = $"OK:{channelId}:OFF";
            
            var response = await SendWithRetryAsync(command, expectedResponse);
            if (response == expectedResponse)
            {
                _channelStates[channelId] = false;
                _logger.LogInformation("Relay channel {ChannelId} turned OFF", channelId);
            }
            else
            {
                _logger.LogWarning("Failed to turn OFF channel {ChannelId}. Response: {Response}", channelId, response);
            }
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Error turning OFF channel {ChannelId}", channelId);
        }
        finally
        {
            _semaphore.Release();
        }
    }

    /// <summary>
    /// This call does not take the semaphore, so a ping can run between the retries of an on or off
    /// command.
    /// </summary>
    public async Task<bool> PingAsync()
    {
        try
        {
            var response = await _relayStore.SendAndWaitAsync("PING");
            // Any other reply gives false, as does any exception.
            return response == "PONG";
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Ping failed");
            return false;
        }
    }

    private async Task<string> SendWithRetryAsync(string command, string expectedResponse)
    {
        var attempt = 1;
        
        while (attempt <= MaxRetries)
        {
            try
            {
                // Every attempt, the first included, waits two seconds before sending, so three
                // failed attempts take at least six seconds plus reconnect pauses.
                await Task.Delay(2000);
                var response = await _relayStore.SendAndWaitAsync(command);
                
                if (response == expectedResponse)
                {
                    return response;
                }

                // A wrong reply is retried without reconnecting.
                _logger.LogWarning("Attempt {Attempt}/{MaxRetries}: unexpected response '{Response}', expected '{Expected}'", 
                    attempt, MaxRetries, response, expectedResponse);
            }
            catch (TimeoutException)
            {
                _logger.LogWarning("Attempt {Attempt}/{MaxRetries}: timeout waiting for response", attempt, MaxRetries);
                
                // No reconnect after the last attempt, since the loop ends there.
                if (attempt < MaxRetries)
                {
                    _relayStore.Reconnect();
                    await Task.Delay(500);
                }
            }
            catch (Exception ex)
            {
                _logger.LogWarning(ex, "Attempt {Attempt}/{MaxRetries}: error sending command", attempt, MaxRetries);
                
                if (attempt < MaxRetries)
                {
                    _relayStore.Reconnect();
                    await Task.Delay(500);
                }
            }
            
            attempt++;
        }

        // An empty string means all three attempts failed.
        return string.Empty;
    }
}
