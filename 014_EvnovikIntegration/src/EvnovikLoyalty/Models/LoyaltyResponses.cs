/*
 * Request and reply shapes for the loyalty calls. EvnovikLoyaltyApiResult is the envelope each
 * call except settings is read through, and the other classes are its payloads or the bodies that
 * are posted. A hold is made with LoyaltyHoldRequest, which carries the order's conditions. The
 * HoldId in LoyaltyHoldResult is then sent back alone in LoyaltyCommitRequest or
 * LoyaltyRollbackRequest.
 */
namespace Evnovik.Integration.EvnovikLoyalty.Models;

public class EvnovikLoyaltyApiResult<T>
{
    /// <summary>
    /// When this is false, the service reads only Error and ErrorCode and ignores Value.
    /// </summary>
    public bool Success { get; set; }

    public string? Error { get; set; }

    public int ErrorCode { get; set; }

    public T? Value { get; set; }
}

public class CalculateRedeemRequest
{
    /// <summary>
    /// The private constructor makes Create the only way to build this request in code.
    /// </summary>
    private CalculateRedeemRequest()
    {
    }

    [System.ComponentModel.DataAnnotations.Required]
    public string Phone { get; set; }

    /// <summary>
    /// Required never fails on a non-nullable decimal or enum, because these can't be null, so it
    /// adds no check to OrderTotal or OrderType.
    /// </summary>
    [System.ComponentModel.DataAnnotations.Required]
    public decimal OrderTotal { get; set; }

    [System.ComponentModel.DataAnnotations.Required]
    public TelviDor.Domain.Entities.OrderType OrderType { get; set; }

    [System.ComponentModel.DataAnnotations.Required]
    public IEnumerable<string> PaymentMethodsGuidId { get; set; }
    
    public static CalculateRedeemRequest Create(string phone, decimal orderTotal, TelviDor.Domain.Entities.OrderType orderType, IEnumerable<string> paymentMethodsGuidId)
        => new ()
        {
            OrderTotal = orderTotal,
            OrderType = orderType,
            PaymentMethodsGuidId = paymentMethodsGuidId,
            Phone = phone
        };
}

public class CalculateRedeemResult
{
    public bool CanRedeem { get; set; }

    public decimal Balance { get; set; }

    public decimal MaxRedeemAmount { get; set; }

    public string? Reason { get; set; }

    public decimal? RemainingDailyLimit { get; set; }

    public int? RemainingDailyChecks { get; set; }
}

public class LookupRequest
{
    /// <summary>
    /// All three may be null, and nothing here requires any one of them to be set.
    /// </summary>
    public string? Id { get; set; }
    public string? PhoneNumber { get; set; }
    public string? CardNumber { get; set; }
}

public class LoyaltyCustomerDto
{
    public string? CustomerPhoneNumber { get; set; }

    public string? CustomerName { get; set; }

    public string? CardNumber { get; set; }
    
    public Guid CustomerId { get; set; }

    public decimal Balance { get; set; }

    public decimal TodayEarned { get; set; }

    public int TodayEarnedChecks { get; set; }

    public decimal TodayRedeemed { get; set; }

    public int TodayRedeemedChecks { get; set; }
}

public class LoyaltyHoldRequest
{
    public LoyaltyHoldRequest(string phone, decimal points, Guid orderSyncId, LoyaltyOrderCondition condition)
    {
        Phone = phone;
        Points = points;
        OrderSyncId = orderSyncId;
        Condition = condition;
    }

    public string Phone { get; set; }
    public decimal Points { get; set; }
    public Guid OrderSyncId { get; set; }
    public LoyaltyOrderCondition Condition { get; set; }
}

public class LoyaltyOrderCondition
{
    /// <summary>
    /// OrderType is an int here, while CalculateRedeemRequest uses the OrderType enum, so an enum
    /// value must be cast before it is passed in.
    /// </summary>
    public LoyaltyOrderCondition(decimal orderTotal, int orderType, IEnumerable<string> paymentMethodsGuidId)
    {
        OrderTotal = orderTotal;
        OrderType = orderType;
        PaymentMethodsGuidId = paymentMethodsGuidId;
    }

    public decimal OrderTotal { get; set; }
    public int OrderType { get; set; }
    public IEnumerable<string> PaymentMethodsGuidId { get; set; }
}

public class LoyaltyHoldResult
{
    public Guid HoldId { get; set; }
    public DateTime ExpiresAt { get; set; }
    public decimal AvailableBalance { get; set; }
}

public class LoyaltyCommitRequest
{
    public LoyaltyCommitRequest(Guid holdId)
    {
        HoldId = holdId;
    }

    public Guid HoldId { get; set; }
}

public class LoyaltyCommitResult
{
    public long TransactionId { get; set; }
    public decimal AmountRedeemed { get; set; }
    public decimal NewBalance { get; set; }
}

public class LoyaltyRollbackRequest
{
    public LoyaltyRollbackRequest(Guid holdId)
    {
        HoldId = holdId;
    }

    public Guid HoldId { get; set; }
}
