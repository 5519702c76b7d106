/*
 * An error flag and message pair, visible only inside this assembly.
 */
namespace TelviDor.VCR.Models.EPOS
{
    internal class EPosBaseResponse
    {
        public bool Error { get; set; }
        public string Message { get; set; }
    }
}
