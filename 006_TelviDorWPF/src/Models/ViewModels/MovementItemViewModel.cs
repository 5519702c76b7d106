/*
 * Represents one movement item for editing, and builds these view models from movement item
 * entities. Only the title and count go through SetProperty; the other properties are plain
 * auto-properties.
 */
using System;
using System.Collections.Generic;
using TelviDor.API.Models;

namespace TelviDor.WPF.Models.ViewModels
{
    public class MovementItemViewModel : CreateUpdateItemViewModel
    {
        private string _productTitle;

        private double _count;


        public int ProductId { get; set; }

        public int ArticulId { get; set; }

        public int MovementItemId { get; set; }

        public string ProductTitle
        {
            get => _productTitle;
            set => SetProperty(ref _productTitle, value);
        }

        public string CategoryTitle { get; set; }

        public int CategoryId { get; set; }

        public double Count
        {
            get => _count;
            set => SetProperty(ref _count, value);
        }

        /// <summary>
        /// Maps the entities lazily and in order, so nothing runs until the result is enumerated.
        /// Each enumeration creates new view models and runs the action again.
        /// </summary>
        public static IEnumerable<MovementItemViewModel> BuildIn(IEnumerable<MovementItem> items,
            Action<MovementItemViewModel> action = null)
        {
            foreach (var item in items)
            {
                // ArticulId and ProductId both take the entity's ProductId, while the title and
                // category fields stay unset here.
                var itemViewModel = new MovementItemViewModel()
                {
                    ArticulId = item.ProductId,
                    Count = item.Count,
                    MovementItemId = item.Id,
                    ProductId = item.ProductId
                };

                // This optional hook lets the caller fill in the title or category before the item
                // is yielded.
                action?.Invoke(itemViewModel);

                yield return itemViewModel;
            }
        }
    }
}
