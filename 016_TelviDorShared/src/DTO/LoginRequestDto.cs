/*
 * Login request holding a single code, set through the constructor.
 */
namespace TelviDor.Shared.DTO
{
    public class LoginRequestDto
    {
        public LoginRequestDto(string code)
        {
            Code = code;
        }

        public string Code { get; set; }
    }
}
