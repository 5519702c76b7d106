/*
 * Wraps a modifier group from a ProductModifierGroupDto as a bindable view model that holds its
 * child ModifierViewModels sorted by Priority. Selected totals, display texts and validity are
 * worked out from the children's amounts each time they are read, so nothing is cached. The group
 * listens to each child's AmountChanged and re-raises change notifications for those computed
 * properties. It listens to SelectionRequested to allow only one choice when MaxAmount is 1.
 * Dispose detaches both handlers before calling the base disposal.
 */
using TelviDor.Shared.DTO.Modifier;
using TelviDor.WPF.Localization;
using System.Collections.ObjectModel;
using System.Linq;

namespace TelviDor.WPF.ViewModels.Modifier
{
    public class ModifierGroupViewModel : ViewModelBase
    {
        public int Id { get; set; }
        public int ModifierCategoryId { get; set; }
        public string Title { get; set; }
        public int MinAmount { get; set; }
        public int MaxAmount { get; set; }
        public int FreeAmount { get; set; }
        public bool Required { get; set; }
        public bool ChildModifiersHaveMinMaxRestrictions { get; set; }
        public int Priority { get; set; }

        public ObservableCollection<ModifierViewModel> Modifiers { get; set; }

        public string DisplayTitle => Required ? $"{Title} *" : Title;
        /// <summary>
        /// Shows the selected count only when something is picked. For example, a required "Sauce"
        /// group with 2 selected gives "Sauce * (2)", and with 0 selected gives "Sauce *".
        /// </summary>
        public string DisplayTitleWithCount
        {
            get
            {
                int count = TotalSelectedAmount;
                string title = Required ? $"{Title} *" : Title;
                if (count <= 0)
                    return title;
                return $"{title} ({count})";
            }
        }
        public string RequiredStatusText => Required ? MenuStrings.Modifier_Required : MenuStrings.Modifier_Optional;

        public string LimitsText
        {
            get
            {
                // A MaxAmount of 0 means there is no upper limit, so only the minimum is shown. If
                // both limits are 0, this branch still wins and shows a minimum of 0.
                if (MaxAmount == 0)
                    return string.Format(MenuStrings.Modifier_MinShort, MinAmount);
                if (MinAmount == 0)
                    return string.Format(MenuStrings.Modifier_MaxShort, MaxAmount);
                return string.Format(MenuStrings.Modifier_MinMaxShort, MinAmount, MaxAmount);
            }
        }

        public string SelectedCountText
        {
            get
            {
                int count = TotalSelectedAmount;
                // The "selected of max" wording is used only when there is a real ceiling. For
                // example, 1 selected with MaxAmount 3 is formatted from the values 1 and 3.
                if (MaxAmount > 0)
                    return string.Format(MenuStrings.Modifier_SelectedOfMax, count, MaxAmount);
                return string.Format(MenuStrings.Modifier_SelectedCount, count);
            }
        }

        public bool IsSingleSelectGroup => MaxAmount == 1;

        public int TotalSelectedAmount
        {
            // Sums the children's Amount values on every read and casts the sum to int. The
            // display and validation members all read this value.
            get => (int)Modifiers.Sum(m => m.Amount);
        }

        public decimal GroupChargedTotal => Modifiers.Sum(m => m.ChargedTotal);

        public bool IsValid
        {
            get
            {
                int totalAmount = TotalSelectedAmount;

                // Group limits come first. For example, with MinAmount 1 and MaxAmount 3, a total
                // of 0 or 4 is invalid, while a total of 2 passes.
                if (totalAmount < MinAmount)
                    return false;

                if (MaxAmount > 0 && totalAmount > MaxAmount)
                    return false;

                // Each child must also meet its own limits, and a child MaxAmount of 0 again means
                // no upper limit.
                if (ChildModifiersHaveMinMaxRestrictions)
                {
                    return Modifiers.All(m =>
                        m.Amount >= m.MinAmount &&
                        (m.MaxAmount == 0 || m.Amount <= m.MaxAmount));
                }

                return true;
            }
        }

        public string ValidationMessage
        {
            get
            {
                // Only group-level limits produce a message. A failure of a child's own limits
                // makes IsValid false but leaves this value empty.
                if (TotalSelectedAmount < MinAmount)
                    return string.Format(MenuStrings.Modifier_SelectAtLeast, MinAmount);

                if (MaxAmount > 0 && TotalSelectedAmount > MaxAmount)
                    return string.Format(MenuStrings.Modifier_Maximum, MaxAmount);

                return string.Empty;
            }
        }

        public ModifierGroupViewModel()
        {
            // Creating the collection here keeps Modifiers non-null, so the sums work on an empty
            // group and return 0.
            Modifiers = new ObservableCollection<ModifierViewModel>();
        }

        public ModifierGroupViewModel(ProductModifierGroupDto dto)
            : this()
        {
            Id = dto.Id;
            ModifierCategoryId = dto.ModifierCategoryId;
            Title = dto.CategoryTitle;
            MinAmount = dto.MinAmount;
            MaxAmount = dto.MaxAmount;
            FreeAmount = dto.FreeAmount;
            Required = dto.Required;
            ChildModifiersHaveMinMaxRestrictions = dto.ChildModifiersHaveMinMaxRestrictions;
            Priority = dto.Priority;

            // A null modifier list leaves the group with an empty collection.
            if (dto.Modifiers != null)
            {
                foreach (var modifierDto in dto.Modifiers.OrderBy(m => m.Priority))
                {
                    var modifierVm = new ModifierViewModel(modifierDto);
                    // The single-select flag is worked out once, here, from MaxAmount.
                    modifierVm.IsGroupSingleSelect = IsSingleSelectGroup;
                    modifierVm.AmountChanged += RefreshValidation;
                    modifierVm.SelectionRequested += OnModifierSelectionRequested;
                    Modifiers.Add(modifierVm);
                }
            }
        }

        /// <summary>
        /// Makes a single-select group behave like radio buttons. Multi-select groups ignore the
        /// request.
        /// </summary>
        private void OnModifierSelectionRequested(ModifierViewModel selectedModifier)
        {
            if (!IsSingleSelectGroup)
                return;

            // In an optional group, picking an optional choice that is already selected clears it,
            // so the choice toggles off.
            if (MinAmount == 0 && selectedModifier.IsSelected && selectedModifier.MinAmount == 0)
            {
                selectedModifier.Amount = 0;
                return;
            }

            // All other choices are zeroed before the chosen one is set to 1, leaving at most one
            // selected. Each assignment can trigger RefreshValidation through AmountChanged.
            foreach (var modifier in Modifiers)
            {
                if (modifier != selectedModifier)
                    modifier.Amount = 0;
            }
            selectedModifier.Amount = 1;
        }

        /// <summary>
        /// Raises change notifications for every computed member that depends on the children's
        /// amounts, so bound views read them again.
        /// </summary>
        public void RefreshValidation()
        {
            OnPropertyChanged(nameof(TotalSelectedAmount));
            OnPropertyChanged(nameof(GroupChargedTotal));
            OnPropertyChanged(nameof(IsValid));
            OnPropertyChanged(nameof(ValidationMessage));
            OnPropertyChanged(nameof(DisplayTitleWithCount));
            OnPropertyChanged(nameof(SelectedCountText));
        }

        public override void Dispose()
        {
            // Unsubscribing stops the children from calling back into this group after it is
            // disposed.
            foreach (var modifier in Modifiers)
            {
                modifier.AmountChanged -= RefreshValidation;
                modifier.SelectionRequested -= OnModifierSelectionRequested;
            }

            base.Dispose();
        }
    }
}
