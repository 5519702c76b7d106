/*
 * Backs an editor for one recipe: a list of ingredient lines, a draft line being entered or
 * edited, and totals for gross, net, self price and yield that are summed on each read from the
 * lines not flagged deleted. Initialize loads the full ingredient list once and then the recipe
 * for a product or an ingredient through the recipe API. Typing filters that list into
 * suggestions, choosing one fills the draft, and AddNewRecipeItem either updates the line with the
 * draft's UniqueId or appends a new numbered line. Every line's change event re-raises the totals,
 * and GetRecipe packs the state into a DTO for saving.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WPF.Constants;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using ModernWpf.Controls;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    public class ProductRecipeViewModel : ViewModelBase, IRecipeViewModel
    {
        /// <summary>
        /// Id of the last recipe loaded successfully; it stays 0 until then and is sent back as
        /// RecipeId by GetRecipe.
        /// </summary>
        private int _recipeId;
        /// <summary>
        /// Set by Initialize and cleared by LoadRecipe on a failure other than a missing recipe; it
        /// decides whether the ingredient list is reloaded and whether GetRecipe returns anything.
        /// </summary>
        private bool _initialized;

        private readonly IIngredientApiSerivce _ingredientApiSerivce;
        private readonly IRecipeApiService _recipeApiService;

        private IngredientDto _selectedIngredient;

        private UnitType _unitType;
        private EnumItem<RecipeCalculationStrategy> _calculateMethod;
        private decimal _portionYield;

        /// <summary>
        /// Lines flagged IsDeleted stay in this collection, so they still count toward Count and so
        /// toward the number given to a new line.
        /// </summary>
        public ObservableCollection<NumerationModel<RecipeItemViewModel>> RecipeItems { get; set; }
        /// <summary>
        /// Starts as an empty list so a search before LoadIngredients finds nothing instead of
        /// throwing.
        /// </summary>
        public IEnumerable<IngredientDto> AllIngredients { get; set; }
        public ObservableCollection<IngredientDto> SearchIngredients { get; set; }
        public IngredientDto SelectedIngredient
        {
            get => _selectedIngredient;
            set => SetProperty(ref _selectedIngredient, value);
        }

        /// <summary>
        /// The draft line; ResetValues replaces it with a fresh instance after each add or update.
        /// </summary>
        private RecipeItemViewModel _editableItem = new RecipeItemViewModel();

        public RecipeItemViewModel EditableItem
        {
            get => _editableItem;
            set => SetProperty(ref _editableItem, value);
        }

        public UnitType UnitType
        {
            get => _unitType;
            set => SetProperty(ref _unitType, value);
        }

        /// <summary>
        /// The command is enabled at quantity zero, but AddNewRecipeItem's own check makes such an
        /// add do nothing. The value is re-raised from ResetValues and
        /// ExecuteSuggestionChosenCommand, which is what makes ObservesCanExecute re-query it.
        /// </summary>
        public bool CanCreateItem => SelectedIngredient is not null && EditableItem.QuantityInPackaging >= 0;

        /// <summary>
        /// With a total self price of 120 and a portion yield of 4 this gives 30; a yield of 0 or
        /// below divides by 1 and gives 120.
        /// </summary>
        public decimal SelfPricePerOneUnit => TotalSelfPrice / (PortionYield <= 0 ? 1 : PortionYield);

        /// <summary>
        /// None of the totals is cached; views only refresh when the code raises their names, as
        /// after an add, a delete or any line change.
        /// </summary>
        public decimal TotalGross => RecipeItems.Where(t => !t.Entity.IsDeleted).Sum(t => t.Entity.Gross);

        public decimal TotalNet => RecipeItems.Where(t => !t.Entity.IsDeleted).Sum(t => t.Entity.Net);

        public decimal TotalSelfPrice => RecipeItems.Where(t => !t.Entity.IsDeleted).Sum(t => t.Entity.SelfPrice);

        public decimal TotalYield => RecipeItems.Where(t => !t.Entity.IsDeleted).Sum(t => t.Entity.TotalYield);

        public EnumItem<RecipeCalculationStrategy> SelectedStrategyMethod
        {
            get => _calculateMethod;
            // The chosen strategy is pushed onto every line, deleted ones included, and onto the
            // draft, so all of them calculate the same way.
            set => SetProperty(ref _calculateMethod, value, () =>
            {
                foreach (var d in RecipeItems)
                {
                    d.Entity.RecipeCalculationStrategy = value.Type;
                }

                if (EditableItem is not null)
                {
                    EditableItem.RecipeCalculationStrategy = value.Type;
                }
            });
        }

        public IEnumerable<EnumItem<WriteOffMethod>> WriteOffMethods { get; set; }

        private EnumItem<WriteOffMethod> _selectedWriteOffMethod;

        public EnumItem<WriteOffMethod> SelectedWriteOffMethod
        {
            get => _selectedWriteOffMethod;
            set => SetProperty(ref _selectedWriteOffMethod, value);
        }

        public decimal PortionYield
        {
            get => _portionYield;
            // Self price per unit depends on the portion yield, so it is re-raised together with
            // it.
            set => SetProperty(ref _portionYield, value, () => OnPropertyChanged(nameof(SelfPricePerOneUnit)));
        }
        /// <summary>
        /// True only when Initialize was given an ingredient id; it is raised at the end of
        /// Initialize.
        /// </summary>
        public bool DisplayTotalYield { get; set; }
        public IEnumerable<EnumItem<RecipeCalculationStrategy>> CalculationStrategies { get; set; }

        public ICommand CreateNewIngredientCommand { get; set; }
        public DelegateCommand AddNewRecipeItemCommand { get; set; }
        public DelegateCommand<NumerationModel<RecipeItemViewModel>> DeleteCommand { get; set; }
        public bool IsOnline { get; set; }
        public bool IsOffline { get; set; }

        public ProductRecipeViewModel(IIngredientApiSerivce ingredientApiSerivce, IRecipeApiService recipeApiService)
        {
            _ingredientApiSerivce = ingredientApiSerivce;
            _recipeApiService = recipeApiService;

            SearchIngredients = new ObservableCollection<IngredientDto>();

            // The add command's enabled state follows CanCreateItem whenever a change of that
            // property is raised.
            AddNewRecipeItemCommand = new DelegateCommand(AddNewRecipeItem).ObservesCanExecute(() => CanCreateItem);
            DeleteCommand = new DelegateCommand<NumerationModel<RecipeItemViewModel>>(ExecuteDeleteCommand);

            // RecipeItems must exist before SelectedStrategyMethod is set below, because its
            // change callback loops over this collection.
            RecipeItems = new ObservableCollection<NumerationModel<RecipeItemViewModel>>();

            CalculationStrategies = new List<EnumItem<RecipeCalculationStrategy>>()
            {
                new EnumItem<RecipeCalculationStrategy>(Properties.Resources.Recipe_CalculationMethod_LeftToRight, RecipeCalculationStrategy.LeftToRight),
                new EnumItem<RecipeCalculationStrategy>(Properties.Resources.Recipe_CalculationMethod_RightToLeft, RecipeCalculationStrategy.RightToLeft)
            };

            WriteOffMethods = new List<EnumItem<WriteOffMethod>>()
            {
                new EnumItem<WriteOffMethod>(Properties.Resources.Recipe_WriteoffMethod_Ingredient, WriteOffMethod.Ingredient),
                new EnumItem<WriteOffMethod>(Properties.Resources.Recipe_WriteoffMethod_Product, WriteOffMethod.Product)
            };

            // Both lists have two entries, so First and FirstOrDefault here always find one; the
            // defaults are the first write-off method, the first strategy and a yield of 1.
            SelectedWriteOffMethod = WriteOffMethods.First();

            SelectedStrategyMethod = CalculationStrategies.FirstOrDefault();

            PortionYield = 1.0M;

            AllIngredients = new List<IngredientDto>();
        }

        private void AddNewRecipeItem()
        {
            // A non-positive quantity silently ignores the add, although CanCreateItem allows
            // zero.
            if (EditableItem.QuantityInPackaging <= 0)
            {
                return;
            }

            // One live line per ingredient: a second add of an ingredient already present does
            // nothing. The line being edited, matched by UniqueId, is not counted as a duplicate.
            if (RecipeItems.Where(x => !x.Entity.IsDeleted).Any(t => t.Entity.UniqueId != EditableItem.UniqueId && t.Entity.Ingredient.Id == EditableItem.Ingredient.Id))
            {
                return;
            }

            // A draft that came from an existing live line is matched by UniqueId and written back
            // into it; only the quantity, net, gross, both losses and yield are copied, so the
            // line keeps its ingredient and strategy.
            var itemModel = RecipeItems.Where(x => !x.Entity.IsDeleted).FirstOrDefault(x => x.Entity.UniqueId == EditableItem.UniqueId);
            if (itemModel is not null)
            {
                itemModel.Entity.QuantityInPackaging = EditableItem.QuantityInPackaging;
                itemModel.Entity.Net = EditableItem.Net;
                itemModel.Entity.Gross = EditableItem.Gross;
                itemModel.Entity.HotPreparationLoss = EditableItem.HotPreparationLoss;
                itemModel.Entity.ColdPreparationLossInPercent = EditableItem.ColdPreparationLossInPercent;
                itemModel.Entity.TotalYield = EditableItem.TotalYield;
            }
            else
            {
                var numModel = new RecipeItemViewModel()
                {
                    Ingredient = SelectedIngredient,
                    ColdPreparationLossInPercent = EditableItem.ColdPreparationLossInPercent,
                    HotPreparationLoss = EditableItem.HotPreparationLoss,
                    Gross = EditableItem.Gross,
                    Net = EditableItem.Net,
                    QuantityInPackaging = EditableItem.QuantityInPackaging,
                    TotalYield = EditableItem.TotalYield,
                    RecipeCalculationStrategy = SelectedStrategyMethod.Type
                };

                // The number is the collection size plus one; with three lines of which one is
                // flagged deleted, the new line gets 4.
                var item = NumerationModel<RecipeItemViewModel>.Create(numModel, RecipeItems.Count + 1);
                RecipeItems.Add(item);

                // Subscribing makes later edits of this line refresh the totals through
                // Item_PropertyChanged.
                numModel.PropertyChanged += Item_PropertyChanged;
            }

            // The draft is reset first, then all totals and the per-unit price are raised.
            ResetValues();

            OnPropertyChanged(nameof(TotalYield));
            OnPropertyChanged(nameof(TotalNet));
            OnPropertyChanged(nameof(TotalGross));
            OnPropertyChanged(nameof(TotalSelfPrice));
            OnPropertyChanged(nameof(SelfPricePerOneUnit));
        }

        /// <summary>
        /// A line never saved (RecipeItemId 0) is removed outright; a saved one is only flagged, so
        /// GetRecipe still sends it and the server can delete it. Other lines keep their numbers,
        /// and the handler is detached so the line no longer raises totals.
        /// </summary>
        private void ExecuteDeleteCommand(NumerationModel<RecipeItemViewModel> model)
        {
            if (model.Entity.RecipeItemId == 0)
            {
                RecipeItems.Remove(model);
            }
            else
            {
                model.Entity.IsDeleted = true;
            }

            model.Entity.PropertyChanged -= Item_PropertyChanged;

            OnPropertyChanged(nameof(TotalYield));
            OnPropertyChanged(nameof(TotalNet));
            OnPropertyChanged(nameof(TotalGross));
            OnPropertyChanged(nameof(TotalSelfPrice));
            OnPropertyChanged(nameof(SelfPricePerOneUnit));
        }

        /// <summary>
        /// Does nothing when neither id is given. The ingredient list is fetched only on the first
        /// call and after a failed load reset the flag. With only an ingredient id of 0 no recipe
        /// is fetched, yet GetRecipe then returns a DTO with the current lines and RecipeId 0.
        /// </summary>
        public async Task Initialize(int? productId = null, int? ingredientId = null)
        {
            if (!productId.HasValue && !ingredientId.HasValue)
            {
                return;
            }

            if (!_initialized)
            {
                await LoadIngredients();
            }

            // Set even when the product or ingredient has no recipe yet, so GetRecipe returns a
            // DTO from then on instead of null; LoadRecipe clears it when the load fails otherwise.
            _initialized = true;

            if (productId is not null || (ingredientId is not null && ingredientId > 0))
            {
                await LoadRecipe(productId, ingredientId);
            }

            // The total yield is shown only for an ingredient's recipe.
            DisplayTotalYield = ingredientId is not null;
            OnPropertyChanged(nameof(TotalYield));
            OnPropertyChanged(nameof(TotalNet));
            OnPropertyChanged(nameof(TotalGross));
            OnPropertyChanged(nameof(TotalSelfPrice));
            OnPropertyChanged(nameof(DisplayTotalYield));
        }

        /// <summary>
        /// Replaces the whole list used by ExecuteTextChangedCommand.
        /// </summary>
        public async Task LoadIngredients()
        {
            AllIngredients = await _ingredientApiSerivce.GetAllIngredients();
        }

        /// <summary>
        /// A product id takes precedence; without one, ingredientId must have a value, which
        /// Initialize checks before calling.
        /// </summary>
        private async Task LoadRecipe(int? productId = null, int? ingredientId = null)
        {
            Result<EntityRecipeDto> result = null;

            if (productId.HasValue)
            {
                result = await _recipeApiService.GetRecipeByProductId(productId.Value);
            }
            else
            {
                result = await _recipeApiService.GetRecipeByIngredientId(ingredientId.Value);
            }
            // On failure the current lines, recipe id and yield stay as they were. A failure other
            // than a missing recipe also leaves GetRecipe returning null, so no empty recipe is
            // saved over the stored one.
            if (result.IsSuccess)
            {
                // Existing lines are replaced, not merged, with the loaded ones.
                RecipeItems.Clear();
                _recipeId = result.Value.RecipeId;

                var items = NumerationModel<RecipeItemViewModel>.Build(RecipeItemViewModel.BuildIn(result.Value.RecipeItems), 0);

                RecipeItems.AddRange(items);

                PortionYield = result.Value.PortionYield;
                // The server's write-off method must be one of the two in WriteOffMethods, or
                // First throws.
                SelectedWriteOffMethod = WriteOffMethods.First(t => t.Type == result.Value.WriteOffMethod);

                foreach (var d in RecipeItems)
                {
                    // Loaded lines are subscribed like added ones so their edits refresh the
                    // totals.
                    d.Entity.PropertyChanged += Item_PropertyChanged;
                }
            }
            else if (result.ErrorCode != Shared.Constants.EntityNotFound)
            {
                _initialized = false;
            }
        }

        /// <summary>
        /// Reacts to any property of any line, not only the measures, and re-raises all five
        /// totals.
        /// </summary>
        private void Item_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            OnPropertyChanged(nameof(TotalYield));
            OnPropertyChanged(nameof(TotalNet));
            OnPropertyChanged(nameof(TotalGross));
            OnPropertyChanged(nameof(TotalSelfPrice));
            OnPropertyChanged(nameof(SelfPricePerOneUnit));
        }

        /// <summary>
        /// A selected item that is not an IngredientDto sets the ingredient to null; CanCreateItem
        /// is raised even when nothing was chosen.
        /// </summary>
        public virtual void ExecuteSuggestionChosenCommand(AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            if (args.SelectedItem is not null)
            {
                SelectedIngredient = args.SelectedItem as IngredientDto;
                EditableItem.Ingredient = SelectedIngredient;
            }

            OnPropertyChanged(nameof(CanCreateItem));
        }

        /// <summary>
        /// Blank text returns early and leaves the previous suggestions in place.
        /// </summary>
        public virtual void ExecuteTextChangedCommand(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            // Matching is case-insensitive through ToUpper on both sides, so "sug" finds "Sugar"
            // anywhere in the title.
            var d = AllIngredients.Where(x => x.Title.ToUpper().Contains(text.ToUpper()));

            SearchIngredients.Clear();
            SearchIngredients.AddRange(d);
        }

        private void ResetValues()
        {
            // The new draft takes the current strategy, and clearing the selected ingredient turns
            // CanCreateItem false until another suggestion is chosen.
            EditableItem = new RecipeItemViewModel();
            EditableItem.RecipeCalculationStrategy = SelectedStrategyMethod.Type;
            SelectedIngredient = null;

            OnPropertyChanged(nameof(CanCreateItem));
        }

        /// <summary>
        /// Returns null until Initialize has run with an id, and after a failed load. Deleted lines
        /// are included so their deletion reaches the server.
        /// </summary>
        public EntityRecipeDto GetRecipe()
        {
            if (_initialized)
            {
                return new EntityRecipeDto()
                {
                    RecipeId = _recipeId,
                    PortionYield = PortionYield,
                    RecipeItems = RecipeItemViewModel.BuildOut(RecipeItems.Select(x => x.Entity), null).ToArray(),
                    WriteOffMethod = SelectedWriteOffMethod.Type
                };
            }

            return null;
        }

        /// <summary>
        /// Detaches the totals handler from each line's wrapper; Resubscribe attaches it again to
        /// the same wrappers.
        /// </summary>
        public override void Dispose()
        {
            foreach (var d in RecipeItems)
            {
                d.PropertyChanged -= Item_PropertyChanged;
            }
        }

        public void Resubscribe()
        {
            foreach (var d in RecipeItems)
            {
                d.PropertyChanged += Item_PropertyChanged;
            }
        }
    }
}
