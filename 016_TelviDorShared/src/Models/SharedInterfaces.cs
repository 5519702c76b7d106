using TelviDor.Domain.Entities;

namespace TelviDor.Shared.Models
{
    /// <summary>
    /// Report rows that can be filtered by order type and call-center origin.
    /// </summary>
    public interface IHaveOrderTypeAndCallCenter
    {
        OrderType OrderType { get; }
        bool IsCallCenter { get; }
    }

    public interface IFoodPointItem
    {
        string FoodPoint { get; }
        int FoodPointId { get; }
    }

    public interface IPaymentMethodData
    {
        decimal Amount { get; }
        int PaymentMethodId { get; }
        string PaymentTitle { get; }
    }

    public interface IPaymentMethodCollection
    {
        IEnumerable<IPaymentMethodData> Payments { get; }
    }

    /// <summary>
    /// Modifier units up to the free amount are not charged.
    /// </summary>
    public static class ModifierFiscalization
    {
        public static decimal ChargedAmount(decimal amount, decimal freeAmount) => Math.Max(0m, amount - freeAmount);
    }

    /// <summary>
    /// Order line as seen by the bill calculation in ModelExtensions.Recalculate.
    /// </summary>
    public interface IAmOrderItemEx
    {
        decimal Price { get; }
        decimal ModifiersTotal { get; }
        decimal Count { get; }
        bool UseInServicePercentage { get; }
        bool IsTakeAway { get; }
    }
}
