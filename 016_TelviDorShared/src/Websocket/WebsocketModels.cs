/*
 * Plain data shapes for entity changes sent over the websocket, each wrapped in
 * SynchronizationWebsocketRoot with the entity in ModelFields. Entities are identified by an int
 * Id, and products and categories also by an optional Guid SyncId; their links to categories and
 * combo products carry both keys. Most types carry IsDeleted, so a deletion can travel as an
 * ordinary record with the flag set. Children such as combo items, printers, packages, recipe
 * items and transaction category items are nested as collections inside their parent.
 */
using System;
using System.Collections.Generic;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;

namespace TelviDor.Shared.Websocket
{
    /// <summary>
    /// Synchronisation message: Model names the entity ("Product", "Category", "Worker"),
    /// ModelFields carries it.
    /// </summary>
    public class SynchronizationWebsocketRoot<T>
    {
        public string Model { get; set; }
        public T ModelFields { get; set; }
    }

    /// <summary>
    /// A product refers to its category by ProductCategoryId and ProductCategorySyncId, both
    /// nullable, so either key, both or neither may be present. Combo contents and printers ride
    /// along in the same object, so one message describes the whole product.
    /// </summary>
    public class WebsocketProduct
    {
        public int Id { get; set; }
        public Guid? SyncId { get; set; }
        public int? ProductCategoryId { get; set; }
        public Guid? ProductCategorySyncId { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string Image { get; set; }
        public decimal Price { get; set; }
        public int Priority { get; set; }
        public bool InSale { get; set; }
        public bool IsCombo { get; set; }
        public bool IsDeleted { get; set; }
        public bool UseInServicePercentage { get; set; }
        public string Icps { get; set; }
        public string Barcode { get; set; }
        public string PackageCode { get; set; }
        public string PackageCodeRu { get; set; }
        public string PackageCodeUz { get; set; }
        public decimal Measure { get; set; }
        public MeasureUnit MeasureUnit { get; set; }
        public bool UseLabel { get; set; }
        public bool IsCatchWeight { get; set; }
        public int BarCodePrinterId { get; set; }
        public PrintProductPropertyItem PrintProductPropertyItem { get; set; }
        public OwnerType OwnerType { get; set; }
        public int WarehouseId { get; set; }
        /// <summary>
        /// ComboItems and WebsocketPrinters have no default value, so they are null unless a sender
        /// or deserializer sets them.
        /// </summary>
        public IEnumerable<WebsocketComboItem> ComboItems { get; set; }
        public IEnumerable<WebsocketPrinter> WebsocketPrinters { get; set; }
    }

    /// <summary>
    /// Each entry names a product in the combo by int id and optional SyncId. Count is a decimal,
    /// so fractional quantities fit.
    /// </summary>
    public class WebsocketComboItem
    {
        public int ComboProductId { get; set; }
        public Guid? ComboProductSyncId { get; set; }
        public decimal Count { get; set; }
    }

    /// <summary>
    /// Printers are keyed only by a non-nullable SyncId, with no int Id.
    /// </summary>
    public class WebsocketPrinter
    {
        public Guid SyncId { get; set; }
        public string Title { get; set; }
        public string PrinterName { get; set; }
    }

    public class WebsocketCategory
    {
        /// <summary>
        /// Leaves every property at its default, so a serializer can build the object first and
        /// then fill the setters.
        /// </summary>
        public WebsocketCategory()
        {
        }

        /// <summary>
        /// Takes syncId as a non-nullable Guid, so a category built here always has SyncId set even
        /// though the property is nullable. The two parent keys stay nullable.
        /// </summary>
        public WebsocketCategory(int id, string title, int priority, int productsPerRow, int? parentCategoryId, bool isDeleted, bool inSale, string image, Guid syncId, Guid? parentCategorySyncId)
        {
            Id = id;
            Title = title;
            Priority = priority;
            ProductsPerRow = productsPerRow;
            ParentCategoryId = parentCategoryId;
            IsDeleted = isDeleted;
            InSale = inSale;
            Image = image;
            SyncId = syncId;
            ParentCategorySyncId = parentCategorySyncId;
        }

        public int Id { get; set; }
        public string Title { get; set; }
        public int Priority { get; set; }
        public int ProductsPerRow { get; set; }
        public int? ParentCategoryId { get; set; }
        public bool IsDeleted { get; set; }
        public bool InSale { get; set; }
        public string Image { get; set; }
        public Guid? SyncId { get; set; }
        public Guid? ParentCategorySyncId { get; set; }
    }

    /// <summary>
    /// Permissions is a list of names rather than one bool per permission, so adding a permission
    /// needs no new property here.
    /// </summary>
    public class WebsocketWorker
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string Code { get; set; }
        public string Image { get; set; }
        /// <summary>
        /// Numeric WorkerType.
        /// </summary>
        public int WorkerType { get; set; }
        public int Percent { get; set; }
        public string PhoneNumber { get; set; }
        public string SwipeCardCode { get; set; }
        public string CarPlateNumber { get; set; }
        public string CarTitle { get; set; }
        public bool IsDeleted { get; set; }
        public IEnumerable<string> Permissions { get; set; }
    }

    /// <summary>
    /// Categories are sent as bare ids in CategoriesId, while packages are nested in full.
    /// </summary>
    public class WebsocketIngredient
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int UnitTypeId { get; set; }
        /// <summary>
        /// Numeric IngredientType.
        /// </summary>
        public int IngredientType { get; set; }
        public decimal Limit { get; set; }
        public decimal MaxPrice { get; set; }
        public bool UseScalesForInventory { get; set; }
        public decimal WeightPerUnitKg { get; set; }
        public string PackageCode { get; set; }
        public string Icps { get; set; }
        public string Barcode { get; set; }
        public bool IsDeleted { get; set; }
        public IEnumerable<int> CategoriesId { get; set; }
        public IEnumerable<WebsocketIngredientPacking> Packages { get; set; }
    }

    /// <summary>
    /// Each packing has its own Id and IsDeleted, so a single package can be marked deleted while
    /// the ingredient stays.
    /// </summary>
    public class WebsocketIngredientPacking
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public string BarCode { get; set; }
        public decimal Coefficient { get; set; }
        public decimal Netto { get; set; }
        public decimal Brutto { get; set; }
        public decimal Tare { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class WebsocketIngredientCategory
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// ProductId and IngredientId are both nullable ids. The nested RecipeItems each point to an
    /// ingredient by IngredientId.
    /// </summary>
    public class WebsocketRecipe
    {
        public int Id { get; set; }
        public int? ProductId { get; set; }
        public int? IngredientId { get; set; }
        public decimal PortionYield { get; set; }
        public WriteOffMethod WriteOffMethod { get; set; }
        public bool IsDeleted { get; set; }
        public IEnumerable<WebsocketRecipeItem> RecipeItems { get; set; }
    }

    /// <summary>
    /// All quantities and losses are decimals, and nothing here ties Gross, Net and Yield to one
    /// another.
    /// </summary>
    public class WebsocketRecipeItem
    {
        public int Id { get; set; }
        public int IngredientId { get; set; }
        public decimal Gross { get; set; }
        public decimal Net { get; set; }
        public decimal Yield { get; set; }
        public decimal ColdPreparationLoss { get; set; }
        public decimal HotPreparationLoss { get; set; }
        public decimal QuantityInPackaging { get; set; }
    }

    public class WebsocketUnitType
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public SystemUnitType SystemUnitType { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class WebsocketProvider
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public string OrganizationName { get; set; }
        public string PhoneNumber { get; set; }
        public decimal Balance { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// Type and ItemCategoryType hold different enums. Each nested item repeats its parent through
    /// CategoryId and has its own CategoryType.
    /// </summary>
    public class WebsocketTransactionCategory
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public TransactionCategoryDirection Type { get; set; }
        public PaymentTransactionCategoryType ItemCategoryType { get; set; }
        public bool IsMain { get; set; }
        public bool IsDeleted { get; set; }
        public IEnumerable<WebsocketTransactionCategoryItem> Items { get; set; }
    }

    public class WebsocketTransactionCategoryItem
    {
        public int Id { get; set; }
        public int CategoryId { get; set; }
        public string Title { get; set; }
        public PaymentTransactionCategoryType CategoryType { get; set; }
        public bool DisplayInCashbox { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// Balance is a decimal value sent with the account, and HideAccount is a separate flag from
    /// IsDeleted.
    /// </summary>
    public class WebsocketAccount
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public AccountType Type { get; set; }
        public decimal Balance { get; set; }
        public bool HideAccount { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// GuidId is a string rather than a Guid, so deserialization does not check its format.
    /// AccountId is a plain int id.
    /// </summary>
    public class WebsocketPaymentMethod
    {
        public string GuidId { get; set; }
        public string Title { get; set; }
        public PaymentType Type { get; set; }
        public int AccountId { get; set; }
        public bool IsAvailableOnPos { get; set; }
        public bool IsFiscal { get; set; }
        public bool IsFiscalizedExternally { get; set; }
        public bool IsDeleted { get; set; }
    }

    public class WebsocketFavouriteProduct
    {
        public int Id { get; set; }
        public int Priority { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// A cancel reason is keyed only by SyncId and embeds its whole WebsocketAccount, which stays
    /// null when it is not sent.
    /// </summary>
    public class WsCancelReason
    {
        public Guid SyncId { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public bool ShouldWriteOffStock { get; set; }
        public bool RequiresComment { get; set; }
        public bool IsDeleted { get; set; }
        public WebsocketAccount Account { get; set; }
    }
}
