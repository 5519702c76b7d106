/*
 * Request and result shapes exchanged with the loyalty service for settings, redeem, reverse,
 * rollback and card binding. Products, categories and payment methods are named by service-side
 * ids (SyncId Guids and GuidId strings), not by local integer ids. RedeemRequest nests a
 * LoyaltyOrderRedeemCondition that carries the order total, the order type and the payment
 * methods.
 */
using TelviDor.Shared.DTO;

namespace Evnovik.Integration.EvnovikLoyalty.Models;

/// <summary>
/// Settings as the loyalty service keeps them; categories and products are named by SyncId and
/// payment methods by GuidId.
/// </summary>
public class LoyaltySettingsResponse
{
    public LoyaltyCashbackSettingDesktopDto? Setting { get; set; }
    public List<TelviDor.Domain.Entities.OrderType>? AllowedOrderTypes { get; set; }
    public List<string>? AllowedPaymentMethodGuidIds { get; set; }
    public List<Guid>? ExcludedCategorySyncIds { get; set; }
    public List<Guid>? ExcludedProductSyncIds { get; set; }
}

/// <summary>
/// Same shape as LoyaltyOrderCondition, for the one-step redeem.
/// </summary>
public class LoyaltyOrderRedeemCondition
{
    public LoyaltyOrderRedeemCondition(decimal orderTotal, int orderType, IEnumerable<string> paymentMethodsGuidId)
    {
        OrderTotal = orderTotal;
        OrderType = orderType;
        PaymentMethodsGuidId = paymentMethodsGuidId;
    }

    public decimal OrderTotal { get; set; }
    /// <summary>
    /// The order type travels here as a plain int, while LoyaltySettingsResponse lists allowed
    /// types as the OrderType enum, so callers convert between the two.
    /// </summary>
    public int OrderType { get; set; }
    public IEnumerable<string> PaymentMethodsGuidId { get; set; }
}

public class RedeemRequest
{
    public RedeemRequest(string idempotencyKey, string phone, decimal points, Guid orderSyncId, LoyaltyOrderRedeemCondition condition)
    {
        IdempotencyKey = idempotencyKey;
        Phone = phone;
        Points = points;
        OrderSyncId = orderSyncId;
        Condition = condition;
    }

    /// <summary>
    /// The key is carried exactly as given; the constructor neither generates nor checks it.
    /// </summary>
    public string IdempotencyKey { get; set; }
    public string Phone { get; set; }
    public decimal Points { get; set; }
    public Guid OrderSyncId { get; set; }
    public LoyaltyOrderRedeemCondition Condition { get; set; }
}

public class LoyaltyRedeemResult
{
    public long TransactionId { get; set; }
    public decimal AmountRedeemed { get; set; }
    public decimal NewBalance { get; set; }
}

/// <summary>
/// A reverse names the order only by OrderSyncId; no amount or phone is sent with it.
/// </summary>
public class LoyaltyRefundRequest
{
    public Guid OrderSyncId { get; set; }
}

public class LoyaltyReverseResult
{
    public long TransactionId { get; set; }
}

public class LoyaltyRollbackResult
{
    public decimal ReleasedPoints { get; set; }
    public decimal AvailableBalance { get; set; }
}

public class LoyaltyBindCardRequest
{
    /// <summary>
    /// Both values are stored as given; nothing here checks or normalises the phone or the card
    /// number.
    /// </summary>
    public LoyaltyBindCardRequest(string phone, string cardNumber)
    {
        Phone = phone;
        CardNumber = cardNumber;
    }

    public string Phone { get; set; }
    public string CardNumber { get; set; }
}

/// <summary>
/// PreviousCardNumber is set when the new card replaced one the customer already had.
/// </summary>
public class LoyaltyBindCardResult
{
    public string? CustomerId { get; set; }
    public string? Phone { get; set; }
    public string? CardNumber { get; set; }
    public string? PreviousCardNumber { get; set; }
}
