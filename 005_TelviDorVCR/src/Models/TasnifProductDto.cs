/*
 * Product record holding its Mxik code, name, internal code and packages; UseLabel is true for any
 * nonzero Label.
 */
using System.Collections.Generic;

namespace TelviDor.VCR.Models
{
    public class TasnifProductDto
    {
        public string Mxik { get; set; }

        public string Name { get; set; }

        public string InternalCode { get; set; }

        public int Label { get; set; }

        public bool UseLabel => Label != 0;

        public IEnumerable<TasnifProductPackageDto> Packages { get; set; }
    }
}
