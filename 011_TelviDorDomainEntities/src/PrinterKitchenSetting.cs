/*
 * Kitchen print layout settings: a font size and a font type for each printed part, and flags for
 * printing the hall title, splitting canceled cheques, showing guest identity and printing combo
 * items.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class PrinterKitchenSetting : BaseEntity
    {
        //кухонниє
        public int OthersFontSize { get; set; } //других
        public int OthersFontType { get; set; }
        public int OrderTypeFontType { get; set; }
        public int OrderTypeFontSize { get; set; }
        public int OrderNumberFontSize { get; set; }
        public int OrderNumberFontType { get; set; }
        public int ProductFontSize { get; set; }

        public int ProductFontType { get; set; }
        public bool PrintHallTitle { get; set; }
        public bool SplitCanceledCheque { get; set; }
        public bool DisplayGuestIdentity { get; set; }

        public bool PrintComboItems { get; set; }
    }
}
