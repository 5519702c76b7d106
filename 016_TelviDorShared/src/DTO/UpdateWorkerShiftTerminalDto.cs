/*
 * Carries the terminal id for a worker shift, set through the constructor.
 */
namespace TelviDor.Shared.DTO
{
    public class UpdateWorkerShiftTerminalDto
    {
        public UpdateWorkerShiftTerminalDto(int terminalId)
        {
            TerminalId = terminalId;
        }

        public int TerminalId { get; set; }
    }
}
