/*
 * Stamps terminal ids onto tracked entities just before EF Core saves. The synchronous and
 * asynchronous save hooks both read the current terminal id from the injected ITerminalContext
 * and, when one is set, pass the context to ApplyTerminalAudit, which walks the change tracker.
 * When no id is set, or the event has no context, entities are saved without any stamping.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Diagnostics;

namespace TelviDor.Infrastructure;

/// <summary>
/// SaveChanges interceptor that automatically sets LastUpdatedTerminalId and CreatedTerminalId
/// for all entities implementing ITrackTerminal based on the terminal context.
/// </summary>
public class TerminalAuditInterceptor : SaveChangesInterceptor
{
    /// <summary>
    /// Read at each save rather than at construction, so an id set on the context after this
    /// interceptor is built is still used.
    /// </summary>
    private readonly ITerminalContext _terminalContext;
    
    public TerminalAuditInterceptor(ITerminalContext terminalContext)
    {
        _terminalContext = terminalContext;
    }
    
    public override System.Threading.Tasks.ValueTask<InterceptionResult<int>> SavingChangesAsync(
        DbContextEventData eventData,
        InterceptionResult<int> result,
        System.Threading.CancellationToken cancellationToken = default)
    {
        var context = eventData.Context;
        if (context is null)
            return base.SavingChangesAsync(eventData, result, cancellationToken);
            
        var terminalId = _terminalContext.TerminalId;
        
        if (terminalId.HasValue)
        {
            ApplyTerminalAudit(context, terminalId.Value);
        }
        
        return base.SavingChangesAsync(eventData, result, cancellationToken);
    }
    
    public override InterceptionResult<int> SavingChanges(
        DbContextEventData eventData,
        InterceptionResult<int> result)
    {
        var context = eventData.Context;
        var terminalId = _terminalContext.TerminalId;
        // Same rule as the async hook, with the null-context and missing-id checks folded into one
        // condition.
        if (context is not null && terminalId.HasValue)
        {
            ApplyTerminalAudit(context, terminalId.Value);
        }
        
        return base.SavingChanges(eventData, result);
    }
    
    private void ApplyTerminalAudit(Microsoft.EntityFrameworkCore.DbContext context, int terminalId)
    {
        foreach (var entry in context.ChangeTracker.Entries())
        {
            // Only Added or Modified ITrackTerminal entries are stamped.
            if (entry.Entity is Domain.Entities.ITrackTerminal trackable
                && (entry.State == EntityState.Added || entry.State == EntityState.Modified))
            {
                // With terminal 7, a new entity gets CreatedTerminalId 7 and LastUpdatedTerminalId
                // 7, while a modified one keeps its CreatedTerminalId and only gets
                // LastUpdatedTerminalId 7.
                if (entry.State == EntityState.Added)
                {
                    // Set CreatedTerminalId only on insert
                    trackable.CreatedTerminalId = terminalId;
                }
                
                // Always update LastUpdatedTerminalId
                trackable.LastUpdatedTerminalId = terminalId;
            }
        }
    }
}
