namespace TelviDor.Infrastructure;

/// <summary>
/// The terminal the current scope works for; read by TerminalAuditInterceptor.
/// </summary>
public interface ITerminalContext
{
    int? TerminalId { get; }

    void SetTerminalId(int terminalId);
}
