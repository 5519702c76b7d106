/*
 * Holds the receipt layout settings for an OrderType: header and footer text, top and bottom logos
 * with their paths, sizes and show flags, a font size and weight for each printed block, and flags
 * that switch optional receipt details on or off.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class PrinterSetting : BaseEntity
    {
        public OrderType OrderType { get; set; }

        public string HeaderText { get; set; }

        public string FooterText { get; set; }

        public string LogoPathBottom { get; set; }

        public string LogoPathTop { get; set; }

        public bool ShowLogoBottom { get; set; }

        public bool ShowLogoTop { get; set; }

        public bool ShowOrderNumber { get; set; }

        public bool ShowPhoneNumberInsteadOfOrderNumber { get; set; }

        /// <summary>
        /// The header phone number has its own size and weight, separate from HeaderFontSize and
        /// HeaderFontWeight below. Sizes are doubles and weights are ints throughout this class.
        /// </summary>
        public double HeaderPhoneNumberTextFontSize { get; set; }

        public int HeaderPhoneNumberFontWeight { get; set; }

        public double HeaderFontSize { get; set; }

        public int HeaderFontWeight { get; set; }

        public double FooterFontSize { get; set; }

        public int FooterFontWeight { get; set; }

        public double OrderNumberFontSize { get; set; }

        public int OrderNumberFontWeight { get; set; }

        /// <summary>
        /// Heigth is spelled this way in both logo properties, and any code that refers to them
        /// must use that spelling.
        /// </summary>
        public double LogoTopHeigth { get; set; }

        public double LogoTopWidth { get; set; }

        public double LogoBottomHeigth { get; set; }

        public double LogoBottomWidth { get; set; }

        public bool ShowServicePercentage { get; set; }

        public bool ShowWorkerCreatedName { get; set; }

        public bool ShowDebtInfo { get; set; }
        public bool ShowServicePercentageTitle { get; set; }
        public bool ShowPaymentsType { get; set; }
        public bool SplitTakeAwayAndTableOrder { get; set; }
        public bool DisplayCashierName { get; set; }
        /// <summary>
        /// QuavonoText has its own font size and weight in the next two properties, in the same way
        /// as the header and footer blocks.
        /// </summary>
        public string QuavonoText { get; set; }
        public double QuavonoTextFontSize { get; set; }
        public int QuavonoTextFontWeight { get; set; }
        public double ItemsFontSize { get; set; }
        public int ItemsFontWeight { get; set; }
        public double TotalsFontSize { get; set; }
        public int TotalsFontWeight { get; set; }
        /// <summary>
        /// This is the only property here with a non-zero default. A new instance has a margin of 3
        /// unless it is set, while every other numeric setting starts at 0.
        /// </summary>
        public double ItemVerticalMargin { get; set; } = 3;
    }
}
