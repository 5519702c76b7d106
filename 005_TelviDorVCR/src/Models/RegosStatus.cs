/*
 * Internal holder for a single boolean Ok flag.
 */
namespace TelviDor.VCR.Models
{
    internal class RegosStatus
    {
        public bool Ok { get; set; }
    }
}
