/*
 * Receipt printer layout settings and a command to print an order on a named printer. The settings
 * hold header and footer text, logo paths and sizes, font sizes and weights per section, and flags
 * that turn receipt elements on or off.
 */
namespace TelviDor.Shared.DTO
{
    public class PrinterSettingGetDto
    {
        public string HeaderText { get; set; }

        public string FooterText { get; set; }

        public string LogoPathBottom { get; set; }

        public string LogoPathTop { get; set; }

        public bool ShowLogoBottom { get; set; }

        public bool ShowLogoTop { get; set; }

        public bool ShowOrderNumber { get; set; }

        /// <summary>
        /// Works alongside ShowOrderNumber; the class only stores both flags and leaves resolving
        /// them to the printing code.
        /// </summary>
        public bool ShowPhoneNumberInsteadOfOrderNumber { get; set; }

        /// <summary>
        /// Every font size is a double, while every font weight is an int.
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
        /// Logo dimensions are doubles paired with the ShowLogoTop and ShowLogoBottom flags.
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

        /// <summary>
        /// Layout flags below are independent booleans with no defaults beyond false.
        /// </summary>
        public bool SplitTakeAwayAndTableOrder { get; set; }

        public bool DisplayCashierName { get; set; }

        public double ItemsFontSize { get; set; }

        public int ItemsFontWeight { get; set; }

        public double TotalsFontSize { get; set; }

        public int TotalsFontWeight { get; set; }
    }

    /// <summary>
    /// Names the order to print and the target printer by its name, not by an id.
    /// </summary>
    public class PrintOrderCommand
    {
        public int OrderId { get; set; }

        public string PrinterName { get; set; }
    }
}
