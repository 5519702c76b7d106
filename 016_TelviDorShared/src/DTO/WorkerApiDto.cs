/*
 * Carries the basic worker fields: name, id, code, percent, phone number and worker type.
 */
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.DTO
{
    public class WorkerApiDto
    {
        public string Name { get; set; }
        public int Id { get; set; }
        public string Code { get; set; }
        public int Percent { get; set; }
        public string PhoneNumber { get; set; }
        public WorkerType WorkerType { get; set; }
    }
}
