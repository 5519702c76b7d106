/*
 * Holds plain data carriers for reports, receipt printing, patches and requests; most are property
 * bags filled and read by other code. A few members compute their value on each read instead of
 * storing it: coefficient counts, delivery time, income and outcome totals, prepayment totals,
 * profit, interval and ingredient labels, and a patch's software kind. The LINQ-based ones re-run
 * their queries on every access. Those without a null check throw ArgumentNullException when their
 * collection is null. BuildVersion is the one value type: it compares version strings exactly for
 * equality, and segment by segment for the minimum-version check. Two classes gather string
 * constants used as labels and keys.
 */
using TelviDor.Shared.DTO;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using TelviDor.Domain.Entities;
using System.Linq;
using TelviDor.Domain.Enumerations;
using System.ComponentModel.DataAnnotations;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Domain.Caching;

namespace TelviDor.Shared.Models
{
    /// <summary>
    /// Groups one worker's per-product coefficient results. The two counts are derived from
    /// ProductCoefficients, so they always add up to its number of items.
    /// </summary>
    public class ProductCoefficientReportModel
    {
        public string WorkerName { get; set; }
        public int WorkerId { get; set; }

        /// <summary>
        /// Both counts enumerate ProductCoefficients on each read and throw ArgumentNullException
        /// if it is null. An empty sequence gives zero for both.
        /// </summary>
        public int CoefficientSatisfiedCount => ProductCoefficients.Count(x => x.CoefficientSatisfied);
        public int CoefficientUnSatisfiedCount => ProductCoefficients.Count(x => !x.CoefficientSatisfied);

        public IEnumerable<ProductCoefficientItem> ProductCoefficients { get; set; }
    }

    public class ProductCoefficientItem
    {
        public ProductDisplayDto Product { get; set; }

        public decimal ProductSoldCount { get; set; }
        public decimal OrdersCount { get; set; }

        public double CurrentCoefficient { get; set; }

        /// <summary>
        /// A product meets its coefficient when coefficient times orders does not exceed units
        /// sold. For example, coefficient 1.5 with 10 orders needs at least 15 sold, so 16 sold
        /// gives true and 14 gives false. The double is cast to decimal first, and that cast throws
        /// OverflowException for NaN, infinity or values outside the decimal range.
        /// </summary>
        public bool CoefficientSatisfied => (decimal)(this.CurrentCoefficient) * this.OrdersCount <= this.ProductSoldCount;
    }

    /// <summary>
    /// TotalOutcomeAmount is a double while TotalIncomeAmount is decimal, so any arithmetic
    /// combining the two needs an explicit cast.
    /// </summary>
    public class ProviderTransactionReportDto
    {
        public string ProviderName { get; set; }
        public int Id { get; set; }
        public string Type { get; set; }
        public decimal TotalIncomeAmount { get; set; }
        public double TotalOutcomeAmount { get; set; }
        public DateTime CreatedAt { get; set; }
    }

    public class ReportCourierModel
    {
        //Кто доставил
        public string CourierName { get; set; }
        /// <summary>
        /// Nullable, so a missing courier can be told apart from an id of zero; the same holds for
        /// WorkerClosedId below.
        /// </summary>
        public int? CourierId { get; set; }

        //Кто закрыл
        public int? WorkerClosedId { get; set; }
        public string WorkerFIO { get; set; }

        public int OrderId { get; set; }
        public decimal Total { get; set; }
        public OrderType OrderType { get; set; }

        public DateTime Created { get; set; }
        public DateTime Closed { get; set; }

        public string OrderNumber { get; set; }
        public bool IsCallCenter { get; set; }
        public bool Canceled { get; set; }
        public bool Payed { get; set; }
        public bool HasLocation { get; set; }
        public decimal DeliveryTotal { get; set; }

        public DateTime DeliverStart { get; set; }
        public DateTime DeliverEnd { get; set; }
        public decimal DeliverPrice { get; set; }

        /// <summary>
        /// An unset start or end still holds DateTime.MinValue. In that case TimeSpan.MinValue is
        /// returned as a marker instead of a huge span measured from year one, and callers must
        /// test for it before formatting or summing. With both set, an end earlier than the start
        /// gives a negative span.
        /// </summary>
        public TimeSpan DeliverTime {
            get {
                if (DeliverStart == DateTime.MinValue || DeliverEnd == DateTime.MinValue) 
                    return TimeSpan.MinValue;
                return DeliverEnd - DeliverStart;
            }
        }
    }

    /// <summary>
    /// FullyPayed is a stored flag with no check against DebtAmount and PayedDebtAmount, so whoever
    /// fills the row decides its value.
    /// </summary>
    public class ReportDebt
    {
        public int Id { get; set; }
        public int OrderId { get; set; }
        public decimal DebtAmount { get; set; }
        public decimal PayedDebtAmount { get; set; }

        public string CustomerName { get; set; }
        public string CustomerPhoneNumber { get; set; }
        public string WorkerName { get; set; }
        public int WorkerId { get; set; }
        public DateTime Created { get; set; }

        public bool FullyPayed { get; set; }

        public string Comment { get; set; }
    }

    /// <summary>
    /// Every total and count here is stored. Nothing ties Total to the card, cash and cashless
    /// parts, or TotalOrdersCount to the per-type counts.
    /// </summary>
    public class ReportOrderPerDay
    {
        public decimal TotalCard { get; set; }
        public decimal TotalCash { get; set; }
        public decimal Total { get; set; }
        public decimal Change { get; set; }
        public decimal DebtTotal { get; set; }
        public decimal PayedDebtTotal { get; set; }
        public decimal TotalCashless { get; set; }
        public decimal OpenedOrdersAmount { get; set; }
        public DateTime Date { get; set; }

        public int TotalOrdersCount { get; set; }
        public int TotalTableOrdersCount { get; set; }
        public int TotalHallOrdersCount { get; set; }
        public int TotalTakeAwayOrdersCount { get; set; }
        public int TotalDeliverOrdersCount { get; set; }

        public decimal DeliverPrice { get; set; }
        public decimal OrdersTotalAmount { get; set; }
    }

    public class ReportOrderType: IHaveOrderTypeAndCallCenter
    {
        public OrderType OrderType { get; set; }
        public decimal Total { get; set; }
        public decimal DeliveryPriceTotal { get; set; }
        public int OrderCount { get; set; }
        public bool IsCallCenter { get; set; }
        public int Count { get; set; }
        public DateTime Closed { get; set; }
        public List<ReportOrderTypeDate> DataItems { get; set; }
    }

    /// <summary>
    /// Most figures are stored when the report is built; only TotalIncome and TotalOutcome are
    /// computed, from Transactions.
    /// </summary>
    public class ReportOverall
    {
        public DateTime FromDate { get; set; }
        public DateTime ToDate { get; set; }

        public IEnumerable<LastShiftData> LastShifts { get; set; }
        public decimal CanceledOrdersOrOrderItemsAmount { get; set; }
        public int OrdersCount { get; set; }
        public decimal SelfPriceProductsTotal { get; set; }
        public decimal ServicePercentageTotal { get; set; }
        public decimal TotalSefPrice { get; set; }
        public decimal AverageBill { get; set; }
        public decimal OpenedOrdersAmount { get; set; }

        public decimal TotalDiscount { get; set; }
        public decimal TotalLoyaltyDiscount { get; set; }
        public decimal DeliveryPriceAmount { get; set; }
        public decimal OrderItemsTotal { get; set; }
        public decimal VatTotal { get; set; }
        public int TotalGuests { get; set; }

        public decimal TotalPaymentsAmount { get; set; }
        /// <summary>
        /// Splits Transactions by IsIncome and sums TotalAmount on each side, so every transaction
        /// counts on exactly one side. An empty list yields zero, and a null list throws
        /// ArgumentNullException on every read of either property.
        /// </summary>
        public decimal TotalIncome => Transactions.Where(t => t.IsIncome).Sum(f => f.TotalAmount);
        public decimal TotalOutcome => Transactions.Where(t => !t.IsIncome).Sum(f => f.TotalAmount);
        public decimal TotalDebt { get; set; }

        public IEnumerable<ProductCountDto> Products { get; set; }

        //СКОЛЬКО СОЗДАНО ЗАКАЗОВ ОТ КАЖДОГО ТИПА ОТДЕЩЕЛЬНО ПО КОЛ ЦЕНТРУ
        public IEnumerable<ReportOverallOrdersTypeAndAmountDto> OrdersType { get; set; }

        //ИНФОРМАЦИЯ О ОПЛАТАХ ЗАКАЗА
        public IEnumerable<ReportOverallPaymentDto> OrderPayments { get; set; }

        //ИНФОРМАЦИЯ О ПРЕДОПЛАТАХ ЗА ОТМЕНЕННЫЕ ПРЕДЗАКАЗЫH
        public IEnumerable<PaymentAmountAndType> PrePaymentsReturn { get; set; }

        //ИНФОРМАЦИЯ О ПРЕДОПЛАТАХ ЗА ПРЕДЗАКАЗЫ
        public IEnumerable<PaymentAmountAndType> PrePayments { get; set; }

        //ИНФОРМАЦИЯ О ОПЛАТАХ ДОЛГОВ
        public IEnumerable<ReportOverallPaymentDto> DebtPayments { get; set; }
        public IEnumerable<TransactionInOverallReport> Transactions { get; set; }
    }

    /// <summary>
    /// ClosedAt is nullable while CreatedAt is not, so a shift without a closing time can still be
    /// represented.
    /// </summary>
    public class LastShiftData
    {
        public int ShiftId { get; set; }
        public string WorkerName { get; set; }
        public int WorkerId { get; set; }
        public WorkerType WorkerType { get; set; }
        public DateTime CreatedAt { get; set; }
        public DateTime? ClosedAt { get; set; }
    }

    /// <summary>
    /// Has no parameterless constructor, so instances come from this constructor, which sets all
    /// three properties; note that the id comes first in the argument order.
    /// </summary>
    public class ReportOverallPaymentDto
    {
        public ReportOverallPaymentDto(int paymentMethodId, string paymentTitle, decimal amount)
        {
            PaymentTitle = paymentTitle;
            Amount = amount;
            PaymentMethodId = paymentMethodId;
        }

        public int PaymentMethodId { get; set; }
        public string PaymentTitle { get; set; }
        public decimal Amount { get; set; }
    }

    /// <summary>
    /// Like the payment DTO above, built only through its constructor with the type, the amount and
    /// the count.
    /// </summary>
    public class ReportOverallOrdersTypeAndAmountDto
    {
        public ReportOverallOrdersTypeAndAmountDto(OrderType orderType, decimal amount, int count)
        {
            OrderType = orderType;
            Amount = amount;
            Count = count;
        }

        public OrderType OrderType { get; set; }
        public decimal Amount { get; set; }
        public int Count { get; set; }
    }

    #region ReportPreOrder

    public class ReportPreOrderDetail
    {
        public DateTime CreatedAt { get; set; }
        public DateTime ReservedAt { get; set; }
        public string Comment { get; set; }
        public string HallTitle { get; set; }
        public string TableTitle { get; set; }

        public OrderType OrderType { get; set; }
        public string CustomerAddress { get; set; }
        public string CustomerPhoneNumber { get; set; }

        public int PreOrderId { get; set; }
        public decimal DeliveryPrice { get; set; }

        public decimal Total { get; set; }
        public decimal ServiceTotal { get; set; }
        public decimal DiscountTotal { get; set; }
        /// <summary>
        /// Only prepayments not in the Deleted state count toward the total.
        /// </summary>
        public decimal PrePaymentTotal
        {
            get
            {
                // Reads the property once into a local so the null check and the query see the
                // same reference. A null collection yields 0 instead of throwing, and an empty one
                // yields 0 through Sum.
                var prePayments = PrePayments;

                if (prePayments == null)
                    return 0;

                return prePayments.Where(t => t.State != PrePaymentState.Deleted).Sum(t => t.Amount);
            }
        }
        /// <summary>
        /// Example: Total 100 with an active prepayment of 30 and a deleted one of 20 gives
        /// PrePaymentTotal 30 and RemainingToPay 70. Nothing clamps the result, so prepayments
        /// above Total make it negative.
        /// </summary>
        public decimal RemainingToPay => Total - PrePaymentTotal;

        public IEnumerable<PrePaymentGetDtoEx> PrePayments { get; set; }
        public IEnumerable<OrderItemReportDto> OrderItems { get; set; }
    }

    /// <summary>
    /// Adds a worker name and a state to the inherited prepayment data; State is the field
    /// PrePaymentTotal filters on.
    /// </summary>
    public class PrePaymentGetDtoEx : PreOrderPrePaymentGetDto
    {
        public string WorkerName { get; set; }
        public PrePaymentState State { get; set; }
    }


    public class ReportPreOrderPerTimeInterval
    {
        public TimeSpan From { get; set; }
        public TimeSpan To { get; set; }

        public int ProductId { get; set; }
        public string ProductTitle { get; set; }
        public decimal Count { get; set; }

        /// <summary>
        /// Uses only the Hours component of each TimeSpan, so minutes and whole days are dropped.
        /// From 9:30 and To 11:00 give 9:00-11:00, and a From of one day and two hours gives 2:00.
        /// Hours are not zero padded, so 9 prints as 9, not 09.
        /// </summary>
        public string TimeInteval
        {
            get
            {
                return string.Format("{0}:00-{1}:00", From.Hours, To.Hours);
            }
        }
    }

    #endregion

    #region Report Table

    public class ReportTableOrderModel
    {
        public int OrderId { get; set; }

        public string TableTitle { get; set; }
        public decimal PayedTotal { get; set; }

        public decimal WorkerSalary { get; set; }
        public decimal ServiceTotal { get; set; }

        public int? WorkerCreatedId { get; set; }
        public string WorkerCreatedName { get; set; }

        public int? WorkerClosedId { get; set; }
        public string WorkerClosedName { get; set; }

        public int HallId { get; set; }
        public string HallTitle { get; set; }

        public bool HasDebt { get; set; }
        public decimal DebtTotal { get; set; }

        public bool IsCanceled { get; set; }

        public DateTime Created { get; set; }
        public DateTime Closed { get; set; }

        public ExternalPaymentStatus ExternalPaymentStatus { get; set; }
    }

    #endregion

    #region Report Worker Shift

    public class ReportWorkerShiftModel
    {
        public int OrdersCount { get; set; }
        public int? WorkerShiftId { get; set; }
        public DateTime Closed { get; set; }
        public DateTime Created { get; set; }
        public DateTime? FirstOrderDate { get; set; }
        public decimal Total { get; set; }
        public decimal TotalCard { get; set; }
        public decimal TotalCash { get; set; }
        public decimal ExternalPaymentTotal { get; set; }
        public decimal Cashback { get; set; }
        public string WorkerFIO { get; set; }
        public int WorkerId { get; set; }
    }

    public class WorkerReportOrderDetailModel
    {
        public decimal OrderTotal { get; set; }
        public decimal Profit { get; set; }
        public DateTime Date { get; set; }
    }
    #endregion

    public class CategoryPrintModel
    {
        /// <summary>
        /// Starts Products as an empty list, so a category with no products can be enumerated
        /// without a null check until someone assigns null.
        /// </summary>
        public CategoryPrintModel()
        {
            Products = new List<ProductPrintModel>();
        }

        public string Title { get; set; }
        public decimal Total { get; set; }
        public string TotalStr { get; set; }

        public IEnumerable<ProductPrintModel> Products { get; set; }
    }

    /// <summary>
    /// Unlike CategoryPrintModel.Products, Modifiers gets no default and stays null until assigned.
    /// </summary>
    public class ProductPrintModel
    {
        public string Title { get; set; }
        public decimal Count { get; set; }
        public decimal Total { get; set; }
        public decimal Price { get; set; }
        public string TotalDecimal { get; set; }

        public IEnumerable<ModifierPrintModel> Modifiers { get; set; }
        public bool IsTotal { get; set; }
    }

    public class ModifierPrintModel
    {
        public string Name { get; set; }
        public decimal Amount { get; set; }
        public decimal Total { get; set; }
    }

    #region Service

    public class ShiftServiceItemDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public decimal Total { get; set; }
    }

    #endregion

    public class SemiProductDeleteRequest
    {
        public int SemiProductCreationId { get; set; }
        public int WorkerId { get; set; }
    }

    public class ServerActivationDto
    {
        public DateTime ActiveTo { get; set; }
        public string ErrorMessage { get; set; }

        public int DaysRemain { get; set; }
        public bool HasDebt { get; set; }
        public TimeSpan AdditionalTimeRemain { get; set; }
        public ServerActivationExpired ServerAcivationExpired { get; set; }

        public ResultSourceType ResultSourceType { get; set; }
    }

    /// <summary>
    /// Wraps a version string in a value type. Equality is an exact string comparison, so 1.0 and
    /// 1.00 are unequal even though their segments parse to the same numbers.
    /// </summary>
    public struct BuildVersion : IEquatable<BuildVersion>
    {
        /// <summary>
        /// Builds a new value on every read; all such values compare equal through their Version
        /// text.
        /// </summary>
        public static BuildVersion Default { get => new BuildVersion("1.0.0.0"); }
        public string Version { get; }

        public BuildVersion(string version) => Version = version;

        /// <summary>
        /// Objects of any other type, and null, compare unequal.
        /// </summary>
        public override bool Equals(object obj) => obj is BuildVersion bv ? Equals(bv) : false;
        public bool Equals(BuildVersion bv) => Version == bv.Version;
        public override int GetHashCode() => Version.GetHashCode();
        /// <summary>
        /// Both operators go through Equals, so == and != follow the same exact string comparison.
        /// </summary>
        public static bool operator ==(BuildVersion lhs, BuildVersion rhs) => lhs.Equals(rhs);
        public static bool operator !=(BuildVersion lhs, BuildVersion rhs) => !(lhs == rhs);

        /// <summary>
        /// Returns true when version is at least recommenedVersion. It compares dot-separated
        /// segments as integers from left to right and decides at the first segment that differs.
        /// Both arguments must be non-null, since Split is called on each.
        /// </summary>
        public static bool IsVersionValid(string recommenedVersion, string version)
        {
            // Empty entries are dropped, so 3..50 splits into the same two segments as 3.50.
            string[] recomVersions = recommenedVersion.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);
            string[] localVersion = version.Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries);

            // Different segment counts are rejected outright, so 3.50 against 3.50.0 returns false
            // even though the extra segment is zero.
            if (recomVersions.Length != localVersion.Length)
                return false;

            for (int i = 0; i < localVersion.Length; i++)
            {
                if (recomVersions.Length != localVersion.Length)
                    return false;

                var recomVersion = recomVersions[i];
                var localVers = localVersion[i];

                // A segment on either side that does not parse as an integer makes the whole check
                // fail.
                if (!int.TryParse(recomVersion, out int recomDigit))
                    return false;

                if (!int.TryParse(localVers, out int localDigit))
                    return false;

                // The first differing segment decides. Recommended 3.50.1 against local 3.49.9
                // fails at 50 over 49. Against 3.51.0 it passes at 50 under 51, without looking at
                // the last segment.
                if (recomDigit > localDigit)
                    return false;

                if (recomDigit < localDigit)
                    return true;
            }

            // Reached only when every segment is equal, so identical versions pass.
            return true;
        }
    }

    public class CancelOrder
    {
        public CancelOrder(int orderId) => OrderId = orderId;
        public int OrderId { get; set; }
    }

    /// <summary>
    /// JSON names are fixed with Newtonsoft.Json attributes, so renaming these properties keeps the
    /// wire format, while editing the attribute strings changes it.
    /// </summary>
    public class CancelOrCompleteOrderRequest
    {
        [JsonProperty("order_id")]
        public int OrderId { get; set; }
        [JsonProperty("table_id")]
        public int TableId { get; set; }

        [JsonProperty("is_canceled")]
        public bool IsCanceled { get; set; }

        [JsonProperty("unioned_tables_id_list")]
        public IEnumerable<int> UnionedTablesIdList { get; set; }
    }

    public class CompanyConnection
    {
        public string Title { get; set; }
        public int Id { get; set; }
        public bool IsConnected { get; set; }

        /// <summary>
        /// Joins the three values with hyphens; for example, Title Main, Id 3 and connected give
        /// Main-3-True.
        /// </summary>
        public override string ToString() => $"{Title}-{Id}-{IsConnected}";
    }

    #region History
    public class IncomeHistory
    {
        public string Title { get; set; }

        public string WorkerFIO { get; set; }
        public int WorkerId { get; set; }

        public int IncomeId { get; set; }
        public string ProviderName { get; set; }
        public DateTime Created { get; set; }
        public decimal ProductsCount { get; set; }
        public decimal ProductItemsCount { get; set; }

        public IncomeStatus Status { get; set; }
        /// <summary>
        /// Only an income whose status is Opened can be cancelled; any other status yields false.
        /// </summary>
        public bool CanCancel => Status == IncomeStatus.Opened;

        public bool HasOverPricedItem { get; set; }
        public bool IsDidox { get; set; }
        public decimal Total { get; set; }

        public int WarehouseId { get; set; }
        public string WarehouseTitle { get; set; }

        public IEnumerable<string> Ingredients { get; set; }

        public string IngredientsTitle
        {
            get
            {
                // Null and empty both give a dash placeholder. Otherwise titles are joined with a
                // bare comma, so a and b become a,b with no space.
                if (Ingredients == null || !Ingredients.Any())
                    return "-";

                return string.Join(",", Ingredients);
            }
        }
    }
    #endregion

    #region Patch

    /// <summary>
    /// Патч
    /// </summary>
    public class Patch
    {
        /// <summary>
        /// Id патча
        /// </summary>
        [JsonProperty("id")]
        public int Id { get; set; }

        /// <summary>
        /// Версия патча (3.50.1)
        /// </summary>
        [JsonProperty("patch_version")]
        public string PatchVersion { get; set; }

        /// <summary>
        /// Описания версии
        /// </summary>
        [JsonProperty("patch_note")]
        public string PatchNote { get; set; }

        /// <summary>
        /// Ссылка на патч
        /// </summary>
        [JsonProperty("files")]
        public string FileUrl { get; set; }

        /// <summary>
        /// Какое приложение
        /// </summary>
        [JsonProperty("software_type")]
        public string SoftwareType { get; set; }

        /// <summary>
        /// Рекомендованная версия клиентского приложения
        /// </summary>
        [JsonProperty("recommended_client_version")]
        public string RecommendedClientVersion { get; set; }

        /// <summary>
        /// Какое приложение
        /// </summary>
        public Software Software
        {
            get
            {
                // Maps software_type to Software by exact, case-sensitive match on four lowercase
                // values. Anything else, including null or a differently cased value such as
                // Client, throws ArgumentException whenever this property is read.
                switch (SoftwareType)
                {
                    case "client": return Software.Client;
                    case "server": return Software.Server;
                    case "vcr": return Software.VCR;
                    case "kds": return Software.Kds;
                    default:
                        throw new ArgumentException("unable determine SoftwareType");
                }
            }
        }
    }

    #endregion

    #region Call Center

    /// <summary>
    /// Count is a double while Total and Price are decimal, so arithmetic mixing them needs an
    /// explicit cast.
    /// </summary>
    public class CallCenterReportModelDetail
    {
        public double Count { get; set; }
        public decimal Total { get; set; }
        public string ProductTitle { get; set; }
        public decimal Price { get; set; }
    }

    /// <summary>
    /// Adds summary totals to the inherited paginated CallCenterReportModel rows. The totals are
    /// stored values and are not recomputed from the rows here.
    /// </summary>
    public class CallCenterReportModelRoot : PaginationObject<CallCenterReportModel>
    {
        public decimal Total { get; set; }
        public decimal TotalCash { get; set; }
        public decimal TotalCard { get; set; }
        public decimal TotalChange { get; set; }
        public int OrdersCount { get; set; }

        public decimal WorkerTotalSalary { get; set; }

    }

    public class CompleteOrderRequest
    {
        public CompleteOrderRequest(int id) => Id = id;
        public int Id { get; set; }
    }

    /// <summary>
    /// Display labels for order kinds, kept as static fields rather than constants. They are read
    /// at run time and cannot appear in switch case labels or attribute arguments.
    /// </summary>
    public class OrderTypeStringConstants
    {
        public static string Table = "В ЗАВЕДЕНИИ";

        public static string CallCenter = "КОЛ ЦЕНТР";
        public static string Deliver = "ДОСТАВКА";

        public static string TakeAway = "С СОБОЙ";
        public static string Hall = "ЗАЛ";
        public static string Unknown = "UNKNOWN";
    }

    /// <summary>
    /// String keys gathered as static fields. The ones built with nameof equal their own field
    /// names, so renaming such a field also changes its key string, while the literal ones keep
    /// their text through a rename.
    /// </summary>
    public class ReestrConstants
    {
        public static string CallCenterPhoneNumber = "Phone";
        public static string Key = "SYSTEM_KEY";
        public static string ServerKey = "Server_KEY";
        public static string IsCallCenter = "ICC";
        public static string WebSocketAddress = "WSA";
        public static string CallCenterApi = "CCIp";
        public static string IsFoodPoind = "IFP";
        public static string AppType = nameof(AppType);
        public static string CallCenter = nameof(CallCenter);
        public static string Default = nameof(Default);
        public static string UpdaterServerApi = "USA";
        public static string ClientBuildVersion = "CBV";
        public static string ServerBuildVersion = "SBV";
        public static string OrgnanizationCode = "OrgCode";
        public static string DealerCode = nameof(DealerCode);
        public static string OrganizationName = "ON";
        public static string ServerActivationCipher = "SAC";
        public static string RegosAuth = "RA";
        public static string IsMainApplication = "IsMain";
        public static string RegosAPI = "Regos";
        public static string Localization = nameof(Localization);
        public static string PrintLocalization = nameof(PrintLocalization);
        public static string Theme = nameof(Theme);
        public static string CanUseCashback = nameof(CanUseCashback);
        public static string RecommenedClientBuildVersion = "RCBV";
        public static string SyncType = nameof(SyncType);
        public static string CanAcceptCallCenterOrder = "CanAcceptCallCenterOrders";
        public static string Guid = nameof(Guid);
        public static string TimeZoneId = nameof(TimeZoneId);
        public static string ClientUpdaterVersion = nameof(ClientUpdaterVersion);
        public static string VCR = nameof(VCR);
    }

    public class CallCenterReportModel : IFoodPointItem
    {
        public bool IsCanceled { get; set; }
        public int OrderId { get; set; }
        public DateTime Created { get; set; }
        public string PhoneNumber { get; set; }
        public string Address { get; set; }
        public decimal Total { get; set; }
        public string FoodPoint { get; set; }
        public int FoodPointId { get; set; }
        public string WorkerFIO { get; set; }
        public int WorkerId { get; set; }
        public decimal WorkerTotal { get; set; }
    }

    #endregion

    /// <summary>
    /// Заказ, который отображает сущность каждого товара в заказе
    /// </summary>
    public class ProductPerOrderReportModel : ProductPerOrderGroupedReportModel, IHaveOrderTypeAndCallCenter
    {
        public DateTime Created { get; set; }
        public DateTime Closed { get; set; }
        public string OrderNumber { get; set; }
        public OrderType OrderType { get; set; }
        public bool IsCallCenter { get; set; }

        /// <summary>
        /// The new keyword hides the base Modifiers with a second property of the same type, so an
        /// instance holds two separate values. Code holding it as ProductPerOrderGroupedReportModel
        /// reads and writes the base one, code holding it as this type uses this one, and setting
        /// one leaves the other unchanged.
        /// </summary>
        public new IEnumerable<OrderItemModifierReportDto> Modifiers { get; set; }
    }

    /// <summary>
    ///  Товар, у которого сгруппированы модификатори и сущности
    /// </summary>
    public class ProductPerOrderGroupedReportModel
    {
        public int ProductId { get; set; }
        public string ProductTitle { get; set; }
        public decimal Count { get; set; }
        public decimal Price { get; set; }
        public decimal Total { get; set; }
        public decimal SelfPrice { get; set; }
        public string WorkerName { get; set; }
        public int? WorkerId { get; set; }
        /// <summary>
        /// Computed on read: Total 120 with SelfPrice 80 gives 40, and a self price above the total
        /// gives a negative profit.
        /// </summary>
        public decimal Profit => Total - SelfPrice;
        public decimal ReturnQty { get; set; }
        public decimal ReturnAmount { get; set; }
        public int ModifierHash { get; set; }

        public IEnumerable<OrderItemModifierReportDto> Modifiers { get; set; }
    }
    public class CategoryReportRoot : PaginationObject<CategoryReportModel>
    {
        public decimal Total { get; set; }
        public decimal TotalWithDiscount { get; set; }
    }

    public class CategoryReportModel
    {
        public string Title { get; set; }
        public int CategoryId { get; set; }
        public decimal OrderedCount { get; set; }
        public decimal ReturnedQty { get; set; }
        public decimal ReturnedTotal { get; set; }
        public decimal Total { get; set; }
        public decimal SelfPrice { get; set; }
        /// <summary>
        /// Same rule as the grouped product Profit: Total minus SelfPrice. ReturnedQty and
        /// ReturnedTotal do not enter the calculation.
        /// </summary>
        public decimal Profit => Total - SelfPrice;
    }

    public class ProductOrderedModel
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public decimal OrderedCount { get; set; }
        public decimal Total { get; set; }
    }
}
