/*
 * Kiosk configuration: UI colors and logos, packaging rules, a media playlist and product
 * suggestions, plus a test-payment flag. Product references appear both as objects and as id
 * fields or id lists. Nothing here keeps the two forms in step.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class KioskSettingDto
    {
        public KioskUISettingDto KioskUISetting { get; set; }
        public KioskPackageSettingDto PackageSetting { get; set; }
        public IEnumerable<KioskMediaDto> MediaList { get; set; }
        public IEnumerable<KisokSuggestionProductDto> KisokSuggestionProducts { get; set; }
        public bool IsTestPayment { get; set; }
    }

    public class KioskUISettingDto
    {
        /// <summary>
        /// Colors are plain strings, and no format is enforced here.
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
        /// <summary>
        /// Each logo image string comes with a hash string and an integer height and width.
        /// </summary>
        public string ModalImageLogo { get; set; }
        public string ModalImageLogoHash { get; set; }
        public int ModalImageLogoHeight { get; set; }
        public int ModalImageLogoWidth { get; set; }
        public string HeaderImageLogo { get; set; }
        public string HeaderImageLogoHash { get; set; }
        public string HeaderTitle { get; set; }
        public string RoundedPlusButtonBackgroundColor { get; set; }
        public string RoundedPlusButtonForegroundColor { get; set; }
        public string RoundedMinusButtonBackgroundColor { get; set; }
        public string RoundedMinusButtonForegroundColor { get; set; }
        public string PriceForegroundColor { get; set; }
        public int HeaderImageLogoHeight { get; set; }
        public int HeaderImageLogoWidth { get; set; }
        /// <summary>
        /// Alignment is kept as a plain int, not an enum.
        /// </summary>
        public int HeaderImageHorizontalAlignment { get; set; }
        public int InactivityPeriodInSeconds { get; set; }
        /// <summary>
        /// Nullable, so no product group may be set.
        /// </summary>
        public int? ProductGroupId { get; set; }
    }

    public class KioskPackageSettingDto
    {
        /// <summary>
        /// Minimum order amount as a decimal. The package product sits beside it both as an object
        /// and as a nullable id.
        /// </summary>
        public decimal MinimumOrderAmount { get; set; }
        public ProductKioskDto ProductPackage { get; set; }
        public int? ProductPackageId { get; set; }
        /// <summary>
        /// A List of products and a separate IEnumerable of ids; the two are independent
        /// properties.
        /// </summary>
        public List<ProductKioskDto> AutoAddOnePackageProductsList { get; set; }
        public IEnumerable<int> AutoAddOnePackageProductsIdList { get; set; }
    }

    public class KioskMediaDto
    {
        public int Id { get; set; }
        public string Path { get; set; }
        public string Hash { get; set; }
        /// <summary>
        /// Duration and Priority are plain ints, and no unit or ordering rule is applied here.
        /// </summary>
        public int Duration { get; set; }
        public int Priority { get; set; }
        public KioskMediaType MediaType { get; set; }
    }

    public class KisokSuggestionProductDto
    {
        public int Id { get; set; }
        public string TitleRu { get; set; }
        public string TitleUz { get; set; }
        public string TitleEn { get; set; }
        /// <summary>
        /// ProductId and Product refer to the base product. The two suggestion collections give the
        /// suggested products as ids and as objects.
        /// </summary>
        public int ProductId { get; set; }
        public ProductKioskDto Product { get; set; }
        public bool IsActive { get; set; }
        public IEnumerable<int> SuggestionProductsIdList { get; set; }
        public IEnumerable<ProductKioskDto> SuggestionProductsList { get; set; }
    }
}
