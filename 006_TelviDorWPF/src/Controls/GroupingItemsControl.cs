using TelviDor.WPF.Models.Infrastructure;
using System.Collections;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;

namespace TelviDor.WPF.Controls
{
    /// <summary>
    /// Flags the last item with a positive Count in each group so the item template can draw a
    /// group-ending line.
    /// </summary>
    public class GroupingItemsControl : System.Windows.Controls.ItemsControl
    {
        /// <summary>
        /// Old items are unsubscribed before new ones are subscribed. Every item in either
        /// collection must implement IGroupingNumber, or Cast throws.
        /// </summary>
        protected override void OnItemsSourceChanged(IEnumerable oldValue, IEnumerable newValue)
        {
            if (oldValue != null)
            {
                var items = oldValue.Cast<IGroupingNumber>();
                foreach (var item in items)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                }
            }
            if (newValue != null)
            {
                var collection = newValue.Cast<IGroupingNumber>();
                foreach (var item in collection)
                {
                    item.PropertyChanged += Item_PropertyChanged;
                }

                // Flags are set as soon as the source arrives, before any Count change is
                // reported.
                DefineLine(collection);
            }

            base.OnItemsSourceChanged(oldValue, newValue);
        }

        protected override void OnItemsChanged(NotifyCollectionChangedEventArgs e)
        {
            // Additions and removals are handled; for additions only the first entry of NewItems
            // is subscribed before the flags are recalculated.
            if (e.Action == NotifyCollectionChangedAction.Add)
            {
                (e.NewItems[0] as IGroupingCount).PropertyChanged += Item_PropertyChanged;
                DefineLine(Items as IEnumerable);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove)
            {
                foreach (IGroupingCount item in e.OldItems)
                {
                    item.PropertyChanged -= Item_PropertyChanged;
                }
                DefineLine(Items as IEnumerable);
            }

            base.OnItemsChanged(e);
        }

        private void Item_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // A recalculation runs whenever an item's Count changes, because it may leave or
            // rejoin its group.
            if (e.PropertyName == "Count")
            {
                DefineLine(Items as IEnumerable);
            }
        }

        /// <summary>
        /// The Select step clears the flag on every item, including those with a zero Count, while
        /// GroupBy enumerates the sequence. The last remaining item of each group then gets the
        /// flag. For example, with groups 1, 1, 2 and counts 2, 0, 3, the first item and the third
        /// item are flagged.
        /// </summary>
        private void DefineLine(IEnumerable collection)
        {
            var enumerable = collection
                     .Cast<IGroupingCount>()
                     .Select(x => { x.IsLastGroupMemeber = false; return x; })
                     .Where(x =>x.Count > 0)
                     .GroupBy(x => x.GroupNumber);
            foreach (var item in enumerable)
            {
                item.LastOrDefault().IsLastGroupMemeber = true;
            }
        }
    }
}
