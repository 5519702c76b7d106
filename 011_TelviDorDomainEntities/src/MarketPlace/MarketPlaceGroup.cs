/*
 * Entity tree for a marketplace menu. A group holds categories, a category holds products, a
 * product holds modifier groups and a modifier group holds modifiers. Each child points back to
 * its parent through a required foreign key. Every level carries its own IsDeleted flag, and below
 * the group a Priority for ordering siblings. Group and category also carry an ArticulId for
 * IArticul.
 */
using TelviDor.Domain.Entities.Common;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// A menu published to a marketplace: categories, products, modifier groups and modifiers of
    /// its own, each optionally tied to a product of the register. Hash changes with the menu.
    /// </summary>
    public class MarketPlaceGroup : BaseEntity, IArticul
    {
        public string Title { get; set; }
        public int ArticulId { get; set; }
        public string Hash { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Null when no sync time has been recorded for the group.
        /// </summary>
        public DateTime? LastSyncedAt { get; set; }
        /// <summary>
        /// The child lists are navigation collections and stay null unless the query loads them.
        /// </summary>
        public List<MarketPlaceCategory> Categories { get; set; }
    }

    public class MarketPlaceCategory : BaseEntity, IArticul
    {
        public string Title { get; set; }
        public int ArticulId { get; set; }
        public bool InSale { get; set; }
        public int Priority { get; set; }
        public bool IsDeleted { get; set; }
        public int MarketPlaceGroupId { get; set; }
        public MarketPlaceGroup MarketPlaceGroup { get; set; }
        public List<MarketPlaceProduct> Products { get; set; }
    }

    public class MarketPlaceProduct : BaseEntity
    {
        public string Title { get; set; }
        [Column(TypeName = "decimal(16, 5)")] public decimal Price { get; set; }
        public int Priority { get; set; }
        public bool InSale { get; set; }
        public bool IsComboOrIsParent { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Optional link to a register product; null leaves this marketplace product unmapped.
        /// </summary>
        public int? ProductId { get; set; }
        public Product Product { get; set; }
        public int MarketPlaceCategoryId { get; set; }
        public MarketPlaceCategory MarketPlaceCategory { get; set; }
        /// <summary>
        /// A product's modifier groups belong to that product alone, because each group keeps one
        /// MarketPlaceProductId.
        /// </summary>
        public List<MarketPlaceModifierGroup> MarketPlaceModifierGroups { get; set; }
    }

    public class MarketPlaceModifierGroup : BaseEntity
    {
        public string Title { get; set; }
        public int Priority { get; set; }
        public bool IsDeleted { get; set; }
        public int MarketPlaceProductId { get; set; }
        public MarketPlaceProduct MarketPlaceProduct { get; set; }
        public List<MarketPlaceModifier> MarketPlaceModifiers { get; set; }
    }

    public class MarketPlaceModifier : BaseEntity
    {
        public string Title { get; set; }
        [Column(TypeName = "decimal(16, 5)")] public decimal Price { get; set; }
        public int Priority { get; set; }
        public bool IsDeleted { get; set; }
        /// <summary>
        /// Here ProductId is not nullable, so every marketplace modifier must point at a register
        /// product.
        /// </summary>
        public int ProductId { get; set; }
        public Product Product { get; set; }
        public int MarketPlaceModifierGroupId { get; set; }
        public MarketPlaceModifierGroup MarketPlaceModifierGroup { get; set; }
    }
}
