/*
 * Minimal terminal data: its id and the IsKDS flag.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.DTO
{
    public class TerminalDataDto
    {
        public int Id { get; set; }
        public bool IsKDS { get; set; }
    }
}
