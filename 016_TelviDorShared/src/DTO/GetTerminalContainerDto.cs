/*
 * Terminal list with allowed and used counts for mobile, Windows and KDS devices.
 */
using System.Collections.Generic;

namespace TelviDor.Shared.DTO;

public class GetTerminalContainerDto
{
    public TerminalLimitDto Mobile { get; set; }
    public TerminalLimitDto Windows { get; set; }
    public TerminalLimitDto KDS { get; set; }
    public IEnumerable<GetTerminalDto> Terminals { get; set; }
}
