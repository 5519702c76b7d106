/*
 * Transfer shapes for a kiosk menu. Categories and products arrive as two flat lists, and each
 * product names its category by CategoryGuidId instead of being nested. Products carry modifier
 * groups, which carry modifiers. Titles and descriptions each come in Ru, Uz and En variants.
 */
using System;
using System.Collections.Generic;
using TelviDor.Shared.DTO;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    /// <summary>
    /// Kiosk menu kept in the cloud; menu entries carry their own GuidId and point at local
    /// products by SyncId.
    /// </summary>
    public class KioskMenuSyncDto
    {
        public List<KioskMenuProductSyncDto> Products { get; set; }
        public List<KioskMenuCategorySyncDto> Categories { get; set; }
    }

    public class KioskMenuCategorySyncDto
    {
        /// <summary>
        /// The category's GuidId is the key that products refer to.
        /// </summary>
        public string GuidId { get; set; }
        public int Priority { get; set; }
        public string TitleRu { get; set; }
        public string TitleUz { get; set; }
        public string TitleEn { get; set; }
        public string Image { get; set; }
        public string ImageHash { get; set; }
    }

    public class KioskMenuProductSyncDto
    {
        public string GuidId { get; set; }
        public Guid SyncId { get; set; }
        /// <summary>
        /// Must equal the GuidId of an entry in Categories. The link is only by value, and nothing
        /// here enforces that such a category exists.
        /// </summary>
        public string CategoryGuidId { get; set; }
        public string TitleRu { get; set; }
        public string TitleUz { get; set; }
        public string TitleEn { get; set; }
        public string DescriptionRu { get; set; }
        public string DescriptionUz { get; set; }
        public string DescriptionEn { get; set; }
        public decimal Price { get; set; }
        public int Priority { get; set; }
        /// <summary>
        /// Null or empty when the product offers no modifiers.
        /// </summary>
        public List<KioskMenuModifierGroupSyncDto> ModifierGroups { get; set; }
    }

    public class KioskMenuModifierGroupSyncDto
    {
        public string GuidId { get; set; }
        public KioskModifierGroupType Type { get; set; }
        public int Priority { get; set; }
        /// <summary>
        /// Integer bounds on the group, with no check here that MinAmount does not exceed
        /// MaxAmount.
        /// </summary>
        public int MinAmount { get; set; }
        public int MaxAmount { get; set; }
        public string TitleRu { get; set; }
        public string TitleUz { get; set; }
        public string TitleEn { get; set; }
        public List<KioskMenuModifierSyncDto> Modifiers { get; set; }
    }

    public class KioskMenuModifierSyncDto
    {
        public string GuidId { get; set; }
        /// <summary>
        /// Like the product entry, a modifier points at a local product through its SyncId.
        /// </summary>
        public Guid ProductSyncId { get; set; }
        public decimal Price { get; set; }
        public int Priority { get; set; }
        /// <summary>
        /// Each modifier carries its own integer MinAmount and MaxAmount, separate from its group's
        /// bounds.
        /// </summary>
        public int MinAmount { get; set; }
        public int MaxAmount { get; set; }
        public string TitleRu { get; set; }
        public string TitleUz { get; set; }
        public string TitleEn { get; set; }
    }
}
