using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.DTO
{
    /// <summary>
    /// How to create a Quavono payment, with an OTP when needed.
    /// </summary>
    public class QuavonoCreationDto
    {
        public QuavonoCreationMethod CreationMethod { get; set; }
        public string OTP { get; set; }
    }
}
