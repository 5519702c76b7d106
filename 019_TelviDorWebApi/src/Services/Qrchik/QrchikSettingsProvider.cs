using System.Threading;
using System.Threading.Tasks;
using TelviDor.Infrastructure.Context;
using Evnovik.Integration.Qrchik;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;

namespace TelviDor.WebApi.Services.Qrchik;

/// <summary>
/// Singleton provider that reads Qrchik settings from the local TelviDorDbContext
/// on every call, so runtime changes (database updated while the service is running)
/// take effect immediately without a restart. Each read creates a scoped DbContext.
/// </summary>
public class QrchikSettingsProvider : IQrchikSettingsProvider
{
    private readonly IServiceScopeFactory _serviceScopeFactory;

    public QrchikSettingsProvider(IServiceScopeFactory serviceScopeFactory)
    {
        _serviceScopeFactory = serviceScopeFactory;
    }

    public async Task<QrchikSettings?> GetSettingsAsync(CancellationToken ct = default)
    {
        // A scope per call lets this singleton use the scoped DbContext without holding it between
        // calls.
        using var scope = _serviceScopeFactory.CreateScope();
        var dbContext = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();

        // AsNoTracking because the row is only read and mapped into a new object.
        var entity = await dbContext.QrchikSettings.AsNoTracking().FirstOrDefaultAsync(ct);
        // Null when no settings row exists; callers must handle not being configured.
        if (entity is null)
            return null;

        return new QrchikSettings
        {
            WebSocketUrl = entity.WebSocketUrl,
            HostUrl = entity.HostUrl,
            Token = entity.Token,
            OrgId = entity.OrgId,
            IsActive = entity.IsActive,
            PrechequeTimeout = entity.PrechequeTimeout
        };
    }
}
