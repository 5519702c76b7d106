/*
 * Holds the kiosk look as one row: colors for each control as strings, two logo images each with a
 * hash, height and width, a header title, an inactivity period in seconds and an optional product
 * group.
 */
using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    public class KioskUISetting : BaseEntity
    {
        /// <summary>
        /// All colors are free strings; nothing in this type checks their format, so whatever is
        /// stored reaches the readers unchanged.
        /// </summary>
        public string CategorySelectedColor { get; set; }
        public string NumericUpDownBackgroundColor { get; set; }
        public string NumericUpDownForegroundColor { get; set; }
        public string ConfirmButtonBackgroundColor { get; set; }
        public string ConfirmButtonForegroundColor { get; set; }
        public string RejectButtonBackgroundColor { get; set; }
        public string RejectButtonForegroundColor { get; set; }
        public string FooterBackgroundColor { get; set; }
        public string FooterForegroundColor { get; set; }
        public string CartListBoxLineColor { get; set; }
        public string RoundedPlusButtonBackgroundColor { get; set; }
        public string RoundedPlusButtonForegroundColor { get; set; }
        public string RoundedMinusButtonBackgroundColor { get; set; }
        public string RoundedMinusButtonForegroundColor { get; set; }
        public string ModalImageLogo { get; set; }
        /// <summary>
        /// Each logo keeps its hash beside the image value as a separate property; nothing here
        /// recomputes the hash when the image changes.
        /// </summary>
        public string ModalImageLogoHash { get; set; }
        public int ModalImageLogoHeight { get; set; }
        public int ModalImageLogoWidth { get; set; }
        public string HeaderImageLogo { get; set; }
        public string HeaderImageLogoHash { get; set; }
        public int HeaderImageLogoHeight { get; set; }
        public int HeaderImageLogoWidth { get; set; }
        /// <summary>
        /// A bare int, not an enum, so the allowed values are set by its readers, not by this type.
        /// </summary>
        public int HeaderImageHorizontalAlignment { get; set; }
        public string HeaderTitle { get; set; }
        public string PriceForegroundColor { get; set; }

        /// <summary>
        /// Zero or negative values are not rejected by this type.
        /// </summary>
        public int InactivityPeriodInSeconds { get; set; }

        /// <summary>
        /// Nullable, so a setting need not be bound to a product group.
        /// </summary>
        public int? ProductGroupId { get; set; }

        public ProductGroup ProductGroup { get; set; }
    }
}
