/*
 * A package option with two names, NameLat and NameRu, and a numeric code.
 */
namespace TelviDor.VCR.Models
{
    public class TasnifProductPackageDto
    {
        public string NameLat { get; set; }

        public string NameRu { get; set; }

        public int Code { get; set; }
    }
}
