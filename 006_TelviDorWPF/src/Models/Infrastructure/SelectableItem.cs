/*
 * Wraps any entity with a selection flag that notifies bindings and raises SelectedChanged, so a
 * list can react when one item's selection toggles.
 */
using TelviDor.WPF.ViewModels;
using System;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class SelectableItem<T> : ViewModelBase
    {

        public event Action<SelectableItem<T>> SelectedChanged;

        private bool _isSelected;

        public T Entity { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                // The callback goes to ViewModelBase.SetProperty; SelectedChanged passes this
                // wrapper so a handler knows which item changed.
                SetProperty(ref _isSelected, value, () =>
                {
                    SelectedChanged?.Invoke(this);
                });

            }
        }

        public SelectableItem(T item, bool isSelected = false)
        {
            Entity = item;
            // Runs inside the constructor, before anyone outside can subscribe, so no external
            // SelectedChanged handler sees the initial value.
            IsSelected = isSelected;
        }
    }
}
