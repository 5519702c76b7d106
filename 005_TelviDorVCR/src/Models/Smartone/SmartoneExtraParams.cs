/*
 * Empty type with no properties, which serializes as an empty JSON object.
 */
namespace TelviDor.VCR.Models.Smartone
{
    public class SmartoneExtraParams
    {
    }
}
