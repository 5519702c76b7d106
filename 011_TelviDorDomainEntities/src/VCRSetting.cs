/*
 * Settings record with a VCR type: code sets for the service and delivery lines, VAT use and rate,
 * company details, coordinates and an active flag.
 */
using TelviDor.Domain.Entities.Common;
using TelviDor.Domain.Enumerations;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    public class VCRSetting : BaseEntity
    {
        public string ServiceIcps { get; set; }

        public string ServiceTitle { get; set; }

        public string ServicePackageCode { get; set; }

        public string ServiceBarcode { get; set; }

        public string DeliverPackageCode { get; set; }

        public string DeliverIcps { get; set; }

        public string DeliverBarcode { get; set; }

        public string DeliverTitle { get; set; }

        public bool UseVAT { get; set; }

        /// <summary>
        /// decimal(5, 2) allows values up to 999.99, so a rate of 12 is stored as 12.00.
        /// </summary>
        [Column(TypeName = "decimal(5, 2)")]
        public decimal VATPercent { get; set; }

        public string CompanyName { get; set; }

        public string CompnayAddress { get; set; }

        public string CompnayINN { get; set; }

        /// <summary>
        /// Stored as float, unlike the string coordinates of Location.
        /// </summary>
        public float Latitude { get; set; }

        public float Longitude { get; set; }

        public bool IsActive { get; set; }

        public VCRType VCR { get; set; }
    }
}
