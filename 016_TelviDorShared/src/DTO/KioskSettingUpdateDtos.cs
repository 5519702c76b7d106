/*
 * Carries one kiosk settings update: UI and package settings, changed media and suggestion
 * products, plus id lists of auto-package products and media to delete. Each image travels as raw
 * bytes with a format string and a changed flag, so a receiver can tell an unchanged image from a
 * new one.
 */
namespace TelviDor.Shared.DTO;

public class UpdateKioskSettingDto
{
    public KioskUISettingUpdateDto KioskUISetting { get; set; }
    public KioskPackageSettingDto KioskPackgeSetting { get; set; }
    /// <summary>
    /// Ids here name rows to remove, kept apart from the lists of items to add or change.
    /// </summary>
    public IEnumerable<int> DeletedAutoPackageProductsIdList { get; set; }
    public IEnumerable<int> DeletedMediaIdList { get; set; }
    public IEnumerable<KioskMediaUpdatedDto> MediaList { get; set; }
    public IEnumerable<KisokSuggestionProductUpdatedDto> SuggestionProducts { get; set; }
}

public class KioskUISettingUpdateDto : KioskUISettingDto
{
    public bool HeaderImageChanged { get; set; }
    /// <summary>
    /// Header image bytes, meaningful only when HeaderImageChanged is true.
    /// </summary>
    public byte[] HeaderImage { get; set; }
    public string HeaderImageFormat { get; set; }
    public bool ModalImageChanged { get; set; }
    public byte[] ModalImage { get; set; }
    public string ModalImageFormat { get; set; }
}

public class KioskMediaUpdatedDto : KioskMediaDto
{
    public bool IsImageChanged { get; set; }
    public byte[] Media { get; set; }
    public string Format { get; set; }
}

public class KisokSuggestionProductUpdatedDto : KisokSuggestionProductDto
{
    /// <summary>
    /// Flags a suggestion product for removal inside the same list that carries updates.
    /// </summary>
    public bool IsDeleted { get; set; }
}
