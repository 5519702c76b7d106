/*
 * Desktop-side loyalty DTOs: a redeem calculation request, its result, a customer summary and a
 * lookup request.
 */
using System;
using System.Collections.Generic;
using TelviDor.Domain.Entities;

namespace TelviDor.Shared.DTO.Loyalty
{
    /// <summary>
    /// Uses local int payment method ids and the OrderType enum, unlike
    /// LoyaltyOrderRedeemCondition, which carries GuidId strings and an int order type.
    /// </summary>
    public class CalculateRedeemRequestDto
    {
        public string Phone { get; set; }
        public decimal OrderTotal { get; set; }
        public OrderType OrderType { get; set; }
        /// <summary>
        /// Local payment method ids.
        /// </summary>
        public IEnumerable<int> PaymentMethodsId { get; set; }
    }

    /// <summary>
    /// RemainingDailyLimit and RemainingDailyChecks are nullable, so a result can leave either one
    /// unset.
    /// </summary>
    public record CalculateRedeemResultDto(
        bool CanRedeem,
        decimal Balance,
        decimal MaxRedeemAmount,
        string Reason,
        decimal? RemainingDailyLimit,
        int? RemainingDailyChecks);

    /// <summary>
    /// Carries today's earned and redeemed totals, each with its own check count.
    /// </summary>
    public record GetLoyaltyCustomerDto(
        Guid CustomerId,
        string CustomerName,
        string CustomerPhoneNumber,
        decimal Balance,
        decimal TodayEarned,
        int TodayEarnedChecks,
        decimal TodayRedeemed,
        int TodayRedeemedChecks,
        string CardNumber);

    /// <summary>
    /// Any of the three may be given.
    /// </summary>
    public class LookupCustomerRequestDto
    {
        public string Id { get; set; }
        public string PhoneNumber { get; set; }
        public string CardNumber { get; set; }
    }
}
