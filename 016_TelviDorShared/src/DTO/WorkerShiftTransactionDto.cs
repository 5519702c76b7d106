/*
 * Pairs a worker shift with a terminal description; ShiftTerminalDto holds the terminal's id,
 * device name, token, title and short name.
 */
using TelviDor.Shared.Models;

namespace TelviDor.Shared.DTO;

public class WorkerShiftTransactionDto
{
	public ShiftTerminalDto Terminal { get; set; }

	public WorkerShiftDto WorkerShiftDto { get; set; }
}

public class ShiftTerminalDto
{
    public int Id { get; set; }

    public string DeviceName { get; set; }

	public string Token { get; set; }

    public string Title { get; set; }

    public string ShortName { get; set; }
}
