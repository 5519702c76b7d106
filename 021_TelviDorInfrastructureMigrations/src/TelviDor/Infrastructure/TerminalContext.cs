namespace TelviDor.Infrastructure;

/// <summary>
/// Implementation of ITerminalContext.
/// Holds the terminal id set for the current scope.
/// </summary>
public class TerminalContext : ITerminalContext
{
    /// <summary>
    /// Stays null until SetTerminalId runs; while null, saves leave terminal audit fields
    /// untouched.
    /// </summary>
    private int? _terminalId;
    
    public int? TerminalId => _terminalId;
    
    public void SetTerminalId(int terminalId)
    {
        _terminalId = terminalId;
    }
}
