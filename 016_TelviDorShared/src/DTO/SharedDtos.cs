/*
 * Shared order, payment, catalogue, hall layout and marketplace menu shapes passed between parts
 * of the program. Order payloads form a chain of interfaces: IOrderCreateDto holds the create
 * fields, IOrderUpdateDto adds a version, cancelled payments and removed items, ICompleteOrderDto
 * adds nothing, and ICompleteCallCenterOrderDto adds a food point. The marketplace menu nests
 * group, category, product, modifier group and modifier, and each child holds its parent's id. The
 * MPExport types carry the same tree without deletion flags or parent ids. Most classes are plain
 * property bags with no checks.
 */
using System;
using System.Collections.Generic;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;

namespace TelviDor.Shared.DTO
{
    /// <summary>
    /// Order payload as order creation reads it; implemented by OrderBaseDto.
    /// </summary>
    public interface IOrderCreateDto
    {
        int OrderId { get; set; }
        decimal Total { get; set; }
        decimal TotalDiscount { get; set; }
        decimal ItemTotal { get; set; }
        decimal ServicePercentage { get; set; }
        int? WorkerId { get; set; }
        string CompId { get; set; }
        int? TableModelId { get; set; }
        int? WaiterId { get; set; }
        /// <summary>
        /// Percent and amount discounts sit beside LoyaltyDiscount as separate fields; nothing in
        /// this interface combines them into TotalDiscount.
        /// </summary>
        decimal DiscountPercent { get; set; }
        decimal DiscountAmount { get; set; }
        decimal LoyaltyDiscount { get; set; }
        string CommentToCheque { get; set; }
        decimal DeliverPrice { get; set; }
        bool InstantlyCompleteOrder { get; set; }
        bool IsDebt { get; set; }
        bool ToTheDoor { get; set; }
        string CommentToKitchen { get; set; }
        OrderType OrderType { get; set; }
        CustomerOrderDto CustomerOrderDto { get; set; }
        /// <summary>
        /// PreOrderId is nullable, like OriginalOrderId and ProductGroupId below, so an order can
        /// be described without any of these links.
        /// </summary>
        int? PreOrderId { get; set; }
        IEnumerable<OrderitemDto> OrderItems { get; set; }
        IEnumerable<PaymentOrderDto> OrderPayments { get; set; }
        /// <summary>
        /// IsResultOfSpilt is a flag next to the nullable OriginalOrderId, and the interface does
        /// not force the two to agree.
        /// </summary>
        bool IsResultOfSpilt { get; set; }
        int? OriginalOrderId { get; set; }
        int? ProductGroupId { get; set; }
        int GuestCount { get; set; }
        /// <summary>
        /// Change is its own decimal and is not derived here from the payments or Total.
        /// </summary>
        decimal Change { get; set; }
        bool DeliveryPriceIncluded { get; set; }
        decimal ServiceItemCost { get; set; }
        OrderServiceDto Service { get; set; }
        /// <summary>
        /// IsQuavono and QuavonoCreation are separate members, so the flag and the payload can be
        /// set independently.
        /// </summary>
        bool IsQuavono { get; set; }
        bool SendSms { get; set; }
        QuavonoCreationDto QuavonoCreation { get; set; }
        bool SkipStopListChecking { get; set; }
        DeliveryAggregatorDto DeliveryAggregator { get; set; }
        TillaOrderDto Tilla { get; set; }
    }

    /// <summary>
    /// Update payload: the create fields plus what an update of an existing order carries.
    /// </summary>
    public interface IOrderUpdateDto : IOrderCreateDto
    {
        /// <summary>
        /// AppliedVersion is nullable, so an update can be sent without a version.
        /// </summary>
        int? AppliedVersion { get; set; }
        /// <summary>
        /// These list the ids of payments to cancel and the positions removed in this update, kept
        /// apart from the current OrderPayments and OrderItems.
        /// </summary>
        IEnumerable<int> CanceledPaymentsIdList { get; set; }
        IEnumerable<RemovedOrderItemDto> RemovedPositions { get; set; }
        bool FromCompleteViewModel { get; set; }
    }

    /// <summary>
    /// Completion payload; OrderId 0 creates the order, any other id updates it.
    /// </summary>
    public interface ICompleteOrderDto : IOrderUpdateDto
    {
    }

    public interface ICompleteCallCenterOrderDto : ICompleteOrderDto
    {
        /// <summary>
        /// FoodPointId is the only member added for call-centre completion.
        /// </summary>
        int FoodPointId { get; set; }
    }

    /// <summary>
    /// A read-only view of a payment: every member has a getter only, so code holding this
    /// interface cannot change a payment through it.
    /// </summary>
    public interface IPaymentDto
    {
        int Id { get; }
        int OrderId { get; }
        string GuidId { get; }
        decimal PaymentAmount { get; }
        int PaymentMethodId { get; }
        PaymentType PaymentType { get; }
    }

    /// <summary>
    /// Shift answers that carry the VCR (fiscal module) state.
    /// </summary>
    public interface IZReport
    {
        bool IsVCRConfigured { get; }
        int VCRErrorCode { get; }
    }

    /// <summary>
    /// A payment line of an order. It does not implement IPaymentDto and names the payment method
    /// GuidId Guid instead.
    /// </summary>
    public class PaymentOrderDto
    {
        /// <summary>
        /// Leaves every property at its default, including a null Guid and PaymentMethod, for code
        /// that fills properties one at a time.
        /// </summary>
        public PaymentOrderDto()
        {
        }

        /// <summary>
        /// The parameters share their properties' names, so the assignments use this. to reach the
        /// property; without it each line would assign a parameter to itself. IsPrepay is stored in
        /// Prepay and PaymentMethodGuidId in Guid, and PaymentMethod is left null.
        /// </summary>
        public PaymentOrderDto(int Id, int OrderId, bool IsPrepay, PaymentType PaymentType, decimal PaymentAmount, int PaymentMethodId, string Title, string PaymentMethodGuidId)
        {
            this.Id = Id;
            this.OrderId = OrderId;
            Prepay = IsPrepay;
            this.PaymentType = PaymentType;
            this.PaymentAmount = PaymentAmount;
            this.PaymentMethodId = PaymentMethodId;
            this.Title = Title;
            Guid = PaymentMethodGuidId;
        }

        public int Id { get; set; }
        public int OrderId { get; set; }
        public bool Prepay { get; set; }
        public PaymentType PaymentType { get; set; }
        public decimal PaymentAmount { get; set; }
        public int PaymentMethodId { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// GuidId of the payment method.
        /// </summary>
        public string Guid { get; set; }
        /// <summary>
        /// Neither constructor sets this; it is filled only by code that assigns it directly.
        /// </summary>
        public PaymentMethod PaymentMethod { get; set; }
    }

    /// <summary>
    /// DeliveryAggregator here is the stage shape below, not the DeliveryAggregatorDto that the
    /// order payload uses.
    /// </summary>
    public class DeliverOrderDTO : OrderBaseDTO
    {
        public string Address { get; set; }
        public string PhoneNumber { get; set; }
        public int ArticulId { get; set; }
        public decimal DeliveryPrice { get; set; }
        public int? CourierId { get; set; }
        public bool IsReady { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public DeliveryAggregatorStageDto DeliveryAggregator { get; set; }
    }

    /// <summary>
    /// Like DeliverOrderDTO, it carries IsReady and CustomerPhoneNumber, and it adds its own
    /// OrderType.
    /// </summary>
    public class TakeAwayOrderDTO : OrderBaseDTO
    {
        public bool IsReady { get; set; }
        public OrderType OrderType { get; set; }
        public string CustomerPhoneNumber { get; set; }
    }

    public class DeliveryAggregatorStageDto
    {
        /// <summary>
        /// This is the only constructor, so anything that builds the class must supply the stage,
        /// the aggregator type and the external display id.
        /// </summary>
        public DeliveryAggregatorStageDto(int stage, DeliveryAggregatorType aggregatorType, string externalDisplayId)
        {
            Stage = stage;
            AggregatorType = aggregatorType;
            ExternalDisplayId = externalDisplayId;
        }

        public int Stage { get; set; }
        public DeliveryAggregatorType AggregatorType { get; set; }
        public string ExternalDisplayId { get; set; }
    }

    public class DeliveryCourierDto
    {
    }

    /// <summary>
    /// Holds an address text with latitude and longitude as doubles; nothing ties the text to the
    /// coordinates.
    /// </summary>
    public class NoorEvalRequestAddress
    {
        public string Address { get; set; }
        public double Latitude { get; set; }
        public double Longitude { get; set; }
    }

    public class GetMobileOrderItemDto
    {
    }

    /// <summary>
    /// Amount is its own field; nothing here derives it from Price and Quantity.
    /// </summary>
    public class ReturnOrderLineDto
    {
        public int ProductId { get; set; }
        public string Product { get; set; }
        public decimal Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// A generic id and title pair; the empty constructor leaves Id at 0 and Title null.
    /// </summary>
    public class IdAndTitle
    {
        public IdAndTitle()
        {
        }

        public IdAndTitle(int id, string title)
        {
            Id = id;
            Title = title;
        }

        public int Id { get; set; }
        public string Title { get; set; }
    }

    public class GetServiceDto
    {
        public GetServiceDto()
        {
        }

        /// <summary>
        /// Fills all seven properties in declaration order; the empty constructor leaves them at
        /// their defaults.
        /// </summary>
        public GetServiceDto(int id, string title, string icps, string barCode, string packageCode, bool isActive, bool useServicePercentage)
        {
            Id = id;
            Title = title;
            Icps = icps;
            BarCode = barCode;
            PackageCode = packageCode;
            IsActive = isActive;
            UseServicePercentage = useServicePercentage;
        }

        public int Id { get; set; }
        public string Title { get; set; }
        public string Icps { get; set; }
        public string BarCode { get; set; }
        public string PackageCode { get; set; }
        public bool IsActive { get; set; }
        public bool UseServicePercentage { get; set; }
    }

    public class GetCancelReasonDisplayDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public bool RequireComment { get; set; }
        public bool ShouldWriteOffStock { get; set; }
        /// <summary>
        /// AccountId is nullable, so a cancel reason can have no account; AccountName travels
        /// alongside it.
        /// </summary>
        public int? AccountId { get; set; }
        public string AccountName { get; set; }
    }

    public class PreOrderDisplayDto
    {
        public int Id { get; set; }
        public string Comment { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime ReservedAt { get; set; }
        public OrderType OrderType { get; set; }
        public int? TableModelId { get; set; }
        public string TableTitle { get; set; }
        public string HallTitle { get; set; }
        /// <summary>
        /// Total and PrePaymentsAmount are both carried, but the amount left to pay is not stored
        /// here.
        /// </summary>
        public decimal Total { get; set; }
        public string CustomerAddress { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public decimal PrePaymentsAmount { get; set; }
    }

    public class ProductGroupInOrderDto
    {
        /// <summary>
        /// This is the only constructor, so both the id and the title are needed to build the
        /// class.
        /// </summary>
        public ProductGroupInOrderDto(int id, string title)
        {
            Id = id;
            Title = title;
        }

        public int Id { get; set; }
        public string Title { get; set; }
    }

    public class RequestProductGroupDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public bool IsActive { get; set; }
        public bool CanBeUsedInOrder { get; set; }
    }

    /// <summary>
    /// A transaction category with its items nested inside it, plus a direction value and an IsMain
    /// flag.
    /// </summary>
    public class PaymentTransactionCategoryDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public bool IsMain { get; set; }
        public TransactionCategoryDirection TransactionCategoryDirection { get; set; }
        public IEnumerable<PaymentTransactionCategoryItemDto> PaymentTransactionCategoryItems { get; set; }
    }

    /// <summary>
    /// Each item names its parent by PaymentTransactionCategoryId; DisplayInCashbox and IsMain are
    /// independent flags.
    /// </summary>
    public class PaymentTransactionCategoryItemDto
    {
        public int Id { get; set; }
        public int PaymentTransactionCategoryId { get; set; }
        public string Title { get; set; }
        public bool DisplayInCashbox { get; set; }
        public bool IsMain { get; set; }
        public PaymentTransactionCategoryType PaymentTransactionCategoryType { get; set; }
    }

    /// <summary>
    /// Priority belongs to the favourite entry and ProductPriority to the product, so the two
    /// orderings can differ.
    /// </summary>
    public class FavouireProductDto
    {
        public int Id { get; set; }
        public int Priority { get; set; }
        public int ProductId { get; set; }
        public string ProductName { get; set; }
        public int ProductPriority { get; set; }
    }

    /// <summary>
    /// The Changed flags travel apart from the images, so a null image alone does not say whether
    /// it changed.
    /// </summary>
    public class PrinterSettingDTO
    {
        public PrinterSetting PrinterSetting { get; set; }
        public PhotoDto TopImage { get; set; }
        public PhotoDto BotImage { get; set; }
        public bool TopImageChanged { get; set; }
        public bool BotImageChanged { get; set; }
    }

    /// <summary>
    /// Holds two sending limits as ints, one per phone per hour and one per day, next to the
    /// gateway connection fields.
    /// </summary>
    public class SmsConfigDto
    {
        public int Id { get; set; }
        public string BaseUrl { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }
        public string Originator { get; set; }
        public bool IsActive { get; set; }
        public int MaxSmsPerPhonePerHour { get; set; }
        public int MaxSmsPerDay { get; set; }
    }

    public class CustomerDTO
    {
        public Customer Customer { get; set; }
        public CustomerAddress CustomerAddress { get; set; }
    }

    public class KDSProductListItemDto
    {
    }

    /// <summary>
    /// Represents a product on the stop list, with a Since time.
    /// </summary>
    public class ProductStopListDto
    {
        public int ProductId { get; set; }
        public DateTime Since { get; set; }
    }

    /// <summary>
    /// One placed element of a hall layout, with position, size, rotation and ZIndex as numbers and
    /// colours as strings. TableId is nullable, so elements without a table are allowed.
    /// </summary>
    public class GetLayoutElementDto
    {
        public int Id { get; set; }
        public int HallLayoutId { get; set; }
        public int? TableId { get; set; }
        public LayoutElementType Type { get; set; }
        public string Content { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Rotation { get; set; }
        public int ZIndex { get; set; }
        public int FontSize { get; set; }
        public int CornerRadius { get; set; }
        public int CornerThickness { get; set; }
        public string BackgroundColor { get; set; }
        public string ForegroundColor { get; set; }
        public string BorderColor { get; set; }
    }

    /// <summary>
    /// The update shape of a layout element: the same fields as GetLayoutElementDto without
    /// HallLayoutId, plus an optional Image.
    /// </summary>
    public class UpdateHallLayoutElementDto
    {
        public int Id { get; set; }
        public int? TableId { get; set; }
        public LayoutElementType Type { get; set; }
        public string Content { get; set; }
        /// <summary>
        /// New picture for an image element; stored only when the element is new.
        /// </summary>
        public CustomImageDto Image { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Rotation { get; set; }
        public int ZIndex { get; set; }
        public int FontSize { get; set; }
        public int CornerRadius { get; set; }
        public int CornerThickness { get; set; }
        public string BackgroundColor { get; set; }
        public string ForegroundColor { get; set; }
        public string BorderColor { get; set; }
    }

    public class HostessHallLayoutDto
    {
        public int Id { get; set; }
        public string Comment { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public IEnumerable<HostessLayoutElementDto> Elements { get; set; }
        /// <summary>
        /// Active tables of the hall that no element of this layout shows.
        /// </summary>
        public IEnumerable<int> UnplacedTableIds { get; set; }
    }

    /// <summary>
    /// The hostess view of an element adds Style, TableTitle and Seats, and names the border width
    /// BorderThickness where the layout DTOs use CornerThickness.
    /// </summary>
    public class HostessLayoutElementDto
    {
        public int Id { get; set; }
        public LayoutElementType Type { get; set; }
        public LayoutElementStyle Style { get; set; }
        public int? TableId { get; set; }
        public string TableTitle { get; set; }
        public int Seats { get; set; }
        public string Content { get; set; }
        public double X { get; set; }
        public double Y { get; set; }
        public double Width { get; set; }
        public double Height { get; set; }
        public double Rotation { get; set; }
        public int ZIndex { get; set; }
        public int FontSize { get; set; }
        public int CornerRadius { get; set; }
        public int BorderThickness { get; set; }
        public string BackgroundColor { get; set; }
        public string ForegroundColor { get; set; }
        public string BorderColor { get; set; }
    }

    /// <summary>
    /// The top of the marketplace menu tree; Hash and LastSyncedAt are carried with the group, and
    /// Categories holds its children.
    /// </summary>
    public class MPGroupDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public bool IsDeleted { get; set; }
        public DateTime? LastSyncedAt { get; set; }
        public string Hash { get; set; }
        public string Url { get; set; }
        /// <summary>
        /// When true a new menu is filled from the current catalogue.
        /// </summary>
        public bool CreateAsCurrentMenu { get; set; }
        public IEnumerable<MPCategoryDto> Categories { get; set; }
    }

    /// <summary>
    /// MarketPlaceGroupId names the parent group; IsDeleted is only a flag, so deleted categories
    /// can still appear in a group's Categories.
    /// </summary>
    public class MPCategoryDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public bool InSale { get; set; }
        public int Priority { get; set; }
        public int MarketPlaceGroupId { get; set; }
        public bool IsDeleted { get; set; }
        public IEnumerable<MPProductDto> Products { get; set; }
    }

    /// <summary>
    /// ProductId is nullable, so a marketplace product need not link to a local product; Product
    /// and Category carry names next to the ids.
    /// </summary>
    public class MPProductDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public decimal Price { get; set; }
        public int Priority { get; set; }
        public int? ProductId { get; set; }
        public string Product { get; set; }
        public bool IsDeleted { get; set; }
        public bool IsComboOrIsParent { get; set; }
        public bool InSale { get; set; }
        public int CategoryId { get; set; }
        public string Category { get; set; }
        public IEnumerable<MPProductModifierGroupDto> Groups { get; set; }
    }

    /// <summary>
    /// MarketPlaceProductId names the owning product, and Modifiers holds the children of this
    /// group.
    /// </summary>
    public class MPProductModifierGroupDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int Priority { get; set; }
        public int MarketPlaceProductId { get; set; }
        public string MarketPlaceProduct { get; set; }
        public bool IsDeleted { get; set; }
        public IEnumerable<MPProductModifierDto> Modifiers { get; set; }
    }

    /// <summary>
    /// Unlike MPProductDto, ProductId here is a plain int, so a modifier always carries a local
    /// product id, which is 0 when unset.
    /// </summary>
    public class MPProductModifierDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public decimal Price { get; set; }
        public int Priority { get; set; }
        public int MarketPlaceModifierGroupId { get; set; }
        public string GroupName { get; set; }
        public int ProductId { get; set; }
        public string Product { get; set; }
        public bool IsDeleted { get; set; }
    }

    /// <summary>
    /// The export shapes repeat the menu tree without IsDeleted, parent ids or name fields.
    /// </summary>
    public class MPExportCategory
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public bool InSale { get; set; }
        public int Priority { get; set; }
        public IEnumerable<MPExportProduct> Products { get; set; }
    }

    public class MPExportProduct
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public bool InSale { get; set; }
        public bool IsComboOrIsParent { get; set; }
        public decimal Price { get; set; }
        public int Priority { get; set; }
        public int? ProductId { get; set; }
        public IEnumerable<MPExportModifierGroup> ModifierGroups { get; set; }
    }

    /// <summary>
    /// The export modifier keeps the int ProductId of MPProductModifierDto.
    /// </summary>
    public class MPExportModifier
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public int Priority { get; set; }
        public decimal Price { get; set; }
        public int ProductId { get; set; }
    }
}
