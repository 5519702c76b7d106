/*
 * Calculator dialog that takes a money total for a product and turns it into a quantity by
 * dividing by the product price. When it opens, it sums the cart lines for the same product,
 * group, guest and take-away flag, and records the product's stock remainder if it has one.
 * Whenever the entry or the count operation changes, it recomputes the quantity and blocks
 * confirmation with an error message when stock would be exceeded. GetModel packages the converted
 * quantity with the chosen operation.
 */
using System;
using System.Linq;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Stores;

namespace TelviDor.WPF.ViewModels
{
    public class ItemTotalCalcViewModel : CalcViewModelBase<ItemTotalCalcParam>
    {
        public decimal CurrentCount { get; set; }

        public decimal OriginalCount { get; set; }

        public decimal? Remainder { get; set; }

        public IMenuProduct CurrentProduct { get; set; }

        public bool CanConfirm2 { get; set; } = true;

        public override bool CanConfirm => CanConfirm2;

        public ItemTotalCalcViewModel(ModalNavigationStore calcNavigationStore) : base(calcNavigationStore)
        {

        }

        public override void OnDialogOpen(ItemTotalCalcParam model)
        {
            // A positive price is required because the entered total is later divided by it.
            if (model.CurrentProduct.Price <= 0M) throw new ArgumentException("Цена товара не может быть <= 0 при выборе на итого");

            // Without a remainder, the counts and Remainder stay unset and OnValueChanged skips
            // every stock check.
            if (model.CurrentProduct.Remainder.HasValue)
            {
                var product = model.Cart.Collection
                    .SelectMany(c => c.CartOrderItems)
                    .Where(
                        c => c.GroupNumber == model.GroupNumber &&
                             c.GuestIdentity == model.GuestNumber && c.IsTakeAway == model.IsTakeAway)
                    .Where(p => p.Product.Id == model.CurrentProduct.Id);

                // The same product can sit on several cart lines, so the lines are summed; the sum
                // is zero if none match.
                CurrentCount = product.Sum(p => p.Count);

                OriginalCount = product.Sum(x => x.OriginalCount);

                Remainder = model.CurrentProduct.Remainder.Value;
            }

            CurrentProduct = model.CurrentProduct;

            base.OnDialogOpen(model);
        }

        protected override ItemTotalCalcParam GetModel(decimal total)
        {
            // Example: a total of 100 at a price of 3 gives 33.33333 units.
            var value = Math.Round(total / CurrentProduct.Price, 5);

            return new ItemTotalCalcParam() { InputValue = value, CalcCountOperation = CalcCountOperation };
        }

        protected override void OnCalcCountOperationChanged(CalcCountOperation calcCountOperation)
        {
            // Re-validates the current entry because the allowed limit depends on the operation.
            OnValueChanged(_engine.CurrentValue);
        }

        protected override void OnValueChanged(decimal value)
        {
            // Reset first so that an entry which failed before can be confirmed again; with no
            // remainder, nothing blocks it.
            CanConfirm2 = true;

            if (!Remainder.HasValue) return;

            // Example: an entry of 175 at a price of 50 becomes 3.5 units, which are then compared
            // with the remainder.
            value = Math.Round(value / CurrentProduct.Price, 5);

            ErrorMessage = String.Empty;
            
            if (CalcCountOperation == CalcCountOperation.Remove)
            {
                if (value > Remainder.Value)
                {
                    var message = String.Empty;

                    // A zero remainder gets a no-stock message; otherwise the limit is shown as
                    // money, so a remainder of 2 at a price of 50 reports 100.
                    if (Remainder.Value == 0)
                    {
                        message = $"По продукту {CurrentProduct.Title} остатков не осталось";
                    }
                    else
                    {
                        var r = CurrentProduct.Price * Remainder.Value;

                        message = $"На складе остаток только на сумму {r.FormatNumber(3)}";
                    }

                    ErrorMessage = message;

                    CanConfirm2 = false;
                }
            }

            if (CalcCountOperation == CalcCountOperation.Equal)
            {
                // The limit here is the cart count plus stock. With a count of 1, a remainder of 2
                // and a price of 50, anything above 3 units is rejected and 150 is reported.
                if (value > CurrentCount + Remainder)
                {
                    var result = CurrentProduct.Price * (CurrentCount + Remainder.Value);

                    ErrorMessage = $"На складе остаток только на сумму {result.FormatNumber(3)}";

                    CanConfirm2 = false;
                }
            }

            // CanConfirm reads CanConfirm2, which raises no notification of its own, so bindings
            // are refreshed here.
            OnPropertyChanged(nameof(CanConfirm));
        }
    }
}
