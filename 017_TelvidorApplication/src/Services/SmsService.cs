/*
 * Sends SMS messages through an external gateway client. Sending is allowed only when a stored
 * configuration row is present and active, and only within hourly per-phone and daily limits that
 * are counted from the SMS log. SendAsync reads the first config row, runs both limit checks and
 * builds a one-message request. It then calls the gateway and records the attempt as an SmsLog,
 * whether it succeeded or failed. SendTemplateAsync loads an active template by type, fills its
 * {key} placeholders and passes the text to SendAsync. The background variants hand a delegate to
 * the fire-and-forget service, which calls SendAsync or SendTemplateAsync on the ISmsService
 * instance that service supplies.
 */
using Evnovik.Integration.PlayMobile;
using Evnovik.Integration.PlayMobile.Models;
using Telvidor.Application.Common;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.Responses;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;

namespace Telvidor.Application.Services;

public class SmsService : ISmsService
{
    /// <summary>
    /// Provides the SmsConfig row, the templates and the SmsLog rows; the logs written here are
    /// what later limit checks count.
    /// </summary>
    private readonly TelviDorDbContext _context;

    private readonly IPlayMobileApiService _playMobileApi;

    private readonly IFireAndForgetService _fireAndForget;

    private readonly ILogger<SmsService> _logger;

    public SmsService(
        TelviDorDbContext context,
        IPlayMobileApiService playMobileApi,
        IFireAndForgetService fireAndForget,
        ILogger<SmsService> logger)
    {
        _context = context;
        _playMobileApi = playMobileApi;
        _fireAndForget = fireAndForget;
        _logger = logger;
    }

    public async Task<Result> SendAsync(
        string phoneNumber,
        string message,
        int workerId,
        int? orderId = null,
        CancellationToken cancellationToken = default)
    {
        // Only the first SmsConfig row is read. If there is no row, or it is inactive, nothing is
        // logged and no limit is checked.
        var config = await _context.Set<SmsConfig>()
            .FirstOrDefaultAsync(cancellationToken);

        if (config is null || !config.IsActive)
        {
            _logger.LogWarning("SMS sending is disabled or not configured");
            return Result.CreateFail("SMS отключено или не настроено");
        }

        // The per-phone check runs before the daily one, so a phone over its hourly quota gets
        // that message even when the daily limit is also reached.
        var rateLimitResult = await CheckPhoneRateLimitAsync(phoneNumber, config.MaxSmsPerPhonePerHour, cancellationToken);
        if (!rateLimitResult.IsSuccess)
            return rateLimitResult;

        var dailyLimitResult = await CheckDailyLimitAsync(config.MaxSmsPerDay, cancellationToken);
        if (!dailyLimitResult.IsSuccess)
            return dailyLimitResult;

        // The stored PasswordHash goes through SmsConfig.DecodePassword before it is handed to the
        // gateway config.
        var apiConfig = new PlayMobileConfig(
            config.BaseUrl,
            config.Login,
            SmsConfig.DecodePassword(config.PasswordHash),
            config.Originator);

        var smsDto = BuildSmsDto(phoneNumber, message, config.Originator);

        var response = await _playMobileApi.SendSmsAsync(apiConfig, smsDto, cancellationToken);

        // TransactionId reuses the MessageId generated for the request, so a log row can be
        // matched to the message that was sent.
        var smsLog = new SmsLog
        {
            Body = message,
            SendedAt = DateTime.Now,
            Success = response.IsSuccess,
            ErrorMessage = response.ErrorMessage,
            WorkerId = workerId,
            OrderId = orderId,
            PhoneNumber = phoneNumber,
            TransactionId = smsDto.Messages[0].MessageId
        };
        _context.Set<SmsLog>().Add(smsLog);

        // Saved before the failure branch, so failed attempts are stored too; only rows with
        // Success set count toward the limits.
        await _context.SaveChangesAsync(cancellationToken);

        if (!response.IsSuccess)
        {
            _logger.LogError("SMS sending failed: {Error}", response.ErrorMessage);
            return Result.CreateFail($"Ошибка отправки SMS: {response.ErrorMessage}");
        }

        _logger.LogInformation("SMS sent successfully to {Phone}", phoneNumber);
        return Result.Success;
    }

    public async Task<Result> SendTemplateAsync(
        SmsTemplateType smsTemplateType,
        string phoneNumber,
        Dictionary<string, string> placeholders,
        int workerId,
        int? orderId = null,
        CancellationToken cancellationToken = default)
    {
        var config = await _context.Set<SmsConfig>()
            .FirstOrDefaultAsync(cancellationToken);

        if (config is null || !config.IsActive)
        {
            _logger.LogWarning("SMS sending is disabled or not configured");
            return Result.CreateFail("SMS отключено или не настроено");
        }

        // Takes the first template of this type with no ordering, so if several rows share a type
        // the one returned depends on the database.
        var template = await _context.SmsTemplates           
            .FirstOrDefaultAsync(t => t.Type == smsTemplateType, default);

        if (template is null || !template.IsActive)
        {
            _logger.LogWarning("SMS template {Template} is inactive or does not exit", template);
            return Result.CreateFail($"Шаблон SMS {template} отключен");
        }

        // An active template whose text is empty or whitespace is rejected here, before any
        // placeholders are replaced.
        if (string.IsNullOrWhiteSpace(template.Template))
        {
            _logger.LogWarning("SMS template {Template} is not configured", template);
            return Result.CreateFail($"Шаблон SMS {template} не настроен");
        }

        var message = ApplyPlaceholders(template.Template!, placeholders);

        // SendAsync reads the config again and applies the same limits and logging to the
        // filled-in text.
        return await SendAsync(phoneNumber, message, workerId, orderId, cancellationToken);
    }

    public void SendInBackground(
        string phoneNumber,
        string message,
        int workerId,
        int? orderId = null)
    {
        // Returns at once; the Result of SendAsync does not reach the caller, and the delegate
        // captures the arguments.
        _fireAndForget.Execute<ISmsService>(
            sms => sms.SendAsync(phoneNumber, message, workerId, orderId));
    }

    public void SendTemplateInBackground(
        SmsTemplateType smsTemplateType,
        string phoneNumber,
        Dictionary<string, string> placeholders,
        int workerId,
        int? orderId = null)
    {
        _fireAndForget.Execute<ISmsService>(
            sms => sms.SendTemplateAsync(smsTemplateType, phoneNumber, placeholders, workerId, orderId));
    }

    /// <summary>
    /// Each key, wrapped in braces, is replaced literally in dictionary order. For example, "Order
    /// {id} ready" with id mapped to "42" gives "Order 42 ready". Tokens with no matching key stay
    /// as written, and a null dictionary or a blank template returns the template unchanged.
    /// </summary>
    private static string ApplyPlaceholders(string template, Dictionary<string, string> placeholders)
    {
        if (placeholders is null || string.IsNullOrWhiteSpace(template))
            return template;

        var result = template;
        foreach (var (key, value) in placeholders)
        {
            // The interpolated string yields the key inside braces: key "id" becomes "{id}".
            result = result.Replace($"{{{key}}}", value);
        }
        return result;
    }

    /// <summary>
    /// Builds a request holding exactly one message, which is why SendAsync reads Messages[0].
    /// </summary>
    private static SmsMessagesDto BuildSmsDto(string phoneNumber, string message, string originator)
    {
        return new SmsMessagesDto
        {
            Messages =
            [
                new SmsMessageDto
                {
                    // Every '+' is removed, so "+12345" is sent as "12345". MessageId is the first
                    // 20 of the 32 hex characters of a dashless GUID.
                    Recipient = phoneNumber.Replace("+", ""),
                    MessageId = Guid.NewGuid().ToString("N")[..20],
                    Sms = new SmsDto
                    {
                        Originator = originator,
                        Content = new SmsContent { Text = message }
                    }
                }
            ]
        };
    }

    /// <summary>
    /// Counts successful sends to this exact phone string in the last hour, compared with local
    /// time. Because SendAsync logs the number as passed in, "+123" and "123" are counted
    /// separately. With a limit of 3 and three successes in the window, the next call fails; a
    /// limit of 0 or less blocks every send.
    /// </summary>
    private async Task<Result> CheckPhoneRateLimitAsync(
        string phoneNumber,
        int maxPerHour,
        CancellationToken cancellationToken)
    {
        var oneHourAgo = DateTime.Now.AddHours(-1);
        var count = await _context.Set<SmsLog>()
            .CountAsync(l => l.PhoneNumber == phoneNumber && l.SendedAt >= oneHourAgo && l.Success, cancellationToken);

        if (count >= maxPerHour)
        {
            _logger.LogWarning("SMS rate limit exceeded for phone {Phone}: {Count}/{Max} per hour",
                phoneNumber, count, maxPerHour);
            return Result.CreateFail($"Превышен лимит SMS на номер {phoneNumber}: {count}/{maxPerHour} в час");
        }

        return Result.Success;
    }

    /// <summary>
    /// Counts successful sends to any phone since local midnight, so this window resets at the
    /// start of each day instead of rolling over 24 hours.
    /// </summary>
    private async Task<Result> CheckDailyLimitAsync(
        int maxPerDay,
        CancellationToken cancellationToken)
    {
        var todayStart = DateTime.Today;
        var count = await _context.Set<SmsLog>()
            .CountAsync(l => l.SendedAt >= todayStart && l.Success, cancellationToken);

        if (count >= maxPerDay)
        {
            _logger.LogWarning("SMS daily limit exceeded: {Count}/{Max} per day", count, maxPerDay);
            return Result.CreateFail($"Превышен дневной лимит SMS: {count}/{maxPerDay}");
        }

        return Result.Success;
    }
}
