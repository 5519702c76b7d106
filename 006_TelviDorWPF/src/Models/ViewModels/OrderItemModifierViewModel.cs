/*
 * Represents one modifier on an order item and converts it to and from the shared input DTO. Its
 * totals charge only the amount above the free allowance, while Total prices the full amount.
 */
using TelviDor.Shared.DTO.Modifier;
using TelviDor.WPF.ViewModels;

namespace TelviDor.WPF.Models.ViewModels
{
    public class OrderItemModifierViewModel : ViewModelBase
    {
        public int ModifierProductId { get; set; }
        public int ProductModifierGroupId { get; set; }
        public string Title { get; set; }
        public decimal Price { get; set; }
        public decimal Amount { get; set; }

        public int DefaultAmount { get; set; }
        public decimal FreeAmount { get; set; }
        public bool HideIfDefaultAmount { get; set; }
        public bool HideOnPrint { get; set; }

        /// <summary>
        /// For example, Amount 3 with FreeAmount 1 charges 2 units. Amount 1 with FreeAmount 2
        /// charges 0, because Max stops the result from going negative.
        /// </summary>
        public decimal ChargedAmount => System.Math.Max(0m, Amount - FreeAmount);
        /// <summary>
        /// Total ignores the free allowance. With Price 50, Amount 3 and FreeAmount 1, Total is 150
        /// and ChargedTotal is 100.
        /// </summary>
        public decimal Total => Price * Amount;
        public decimal ChargedTotal => ChargedAmount * Price;

        /// <summary>
        /// The title and price come from the caller, not from the DTO, and HideOnPrint always
        /// starts as false.
        /// </summary>
        public static OrderItemModifierViewModel FromDto(OrderItemModifierInputDto dto, string title, decimal price)
        {
            return new OrderItemModifierViewModel
            {
                ModifierProductId = dto.ModifierProductId,
                ProductModifierGroupId = dto.ProductModifierGroupId,
                Title = title,
                Price = price,
                Amount = dto.Amount,
                DefaultAmount = dto.DefaultAmount,
                FreeAmount = dto.FreeAmount,
                HideIfDefaultAmount = dto.HideIfDefaultAmount,
                HideOnPrint = false
            };
        }

        /// <summary>
        /// HideOnPrint is not carried into the DTO, while the title travels as ModifierName.
        /// </summary>
        public OrderItemModifierInputDto ToInputDto()
        {
            return new OrderItemModifierInputDto
            {
                ModifierProductId = ModifierProductId,
                ProductModifierGroupId = ProductModifierGroupId,
                Amount = Amount,
                Price = Price,
                ModifierName = Title,
                DefaultAmount = DefaultAmount,
                FreeAmount = (int)FreeAmount,
                HideIfDefaultAmount = HideIfDefaultAmount
            };
        }
    }
}
