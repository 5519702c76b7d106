/*
 * Base entity storing response fields as strings: QR link and path, terminal id, fiscal sign,
 * response id, RecipeNumber, raw JSON and a timestamp.
 */
using TelviDor.Domain.Entities.Common;
using System;

namespace TelviDor.Domain.Entities
{
    public class VCResponseEntityBase : BaseEntity
    {
        public string QrCodeURL { get; set; }
        public string QrPath { get; set; }
        public string TerminalId { get; set; }
        public string FiscalSign { get; set; }
        public string ResponseId { get; set; }
        public string RecipeNumber { get; set; }
        /// <summary>
        /// Inside this class, the name DateTime refers to this string property and not to
        /// System.DateTime.
        /// </summary>
        public string DateTime { get; set; }
        public string DataJson { get; set; }
    }
}
