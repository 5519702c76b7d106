/*
 * Drives a dialog that builds a new recipe or edits an existing one: a product plus a list of
 * ingredient rows, each with a consume count and a loss count. OnDialogOpen loads the ingredient
 * and product lists in the background and, when given a recipe, also loads its rows. The user then
 * picks ingredients and products through filtered suggestion lists and edits EditableItem.
 * ExecuteCreateOrUpdateItemCommand merges EditableItem into Items, and the save command sends
 * everything to the recipe API. IsRunning is the shared flag that stops a second save while one is
 * running, or after an existing recipe failed to load.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.State.Accounts;
using TelviDor.WPF.Stores;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;

namespace TelviDor.WPF.ViewModels
{
    /// <summary>
    /// Owns the recipe form state. EditableItem is a scratch copy, and rows in Items change only
    /// when the create-or-update command copies values into them.
    /// </summary>
    public class CreateUpdateRecipeViewModel : ItemDialogViewModelBase<RecipeDto>
    {
        #region dependencies

        private readonly HeigthWidthStore _heigthWidthStore;
        private readonly IProductApiService _productApiService;
        private readonly IIngredientApiSerivce _ingredientApiSerivce;
        private readonly IAccountStore _accountStore;
        private readonly IRecipeApiService _recipeApiService;

        #endregion

        #region fields

        /// <summary>
        /// Numbered ingredient rows. Saved rows removed by the user stay in this list with
        /// IsDeleted set.
        /// </summary>
        private ObservableCollection<NumerationModel<RecipeItemViewModel>> _items;
        /// <summary>
        /// Filtered subset of AllIngredients shown as suggestions. It is rebuilt on each text
        /// change.
        /// </summary>
        private ObservableCollection<IngredientAndSemiProductCustom> _ingredients;
        private IngredientAndSemiProductCustom _selectedIngredient;
        /// <summary>
        /// Filtered subset of ProductsForRecipe shown as product suggestions.
        /// </summary>
        private ObservableCollection<Product> _productForRecipes;
        private Product? _selectedProductForRecipe;
        private RecipeItemViewModel _editableItem = new RecipeItemViewModel();

        #endregion

        #region public fields

        /// <summary>
        /// These defaults are replaced in the constructor by sizes taken from HeigthWidthStore.
        /// </summary>
        public double Width { get; set; } = 600;
        public double Height { get; set; } = 600;
        public bool IsNewRecipe { get; set; } = true;
        /// <summary>
        /// Unit choices for the loss amount. Value 0 is the "%" entry and is the default for every
        /// fresh EditableItem.
        /// </summary>
        public IEnumerable<SuggestionAmount> LosseUnitTypes { get; }
        #endregion

        #region props

        public ObservableCollection<NumerationModel<RecipeItemViewModel>> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }

        /// <summary>
        /// Full ingredient list filled by Initialize. It stays null until that background load
        /// finishes.
        /// </summary>
        public IEnumerable<IngredientAndSemiProductCustom>? AllIngredients { get; set; }

        /// <summary>
        /// Full product list from GetProductsWithoutRecipe, used as the source for
        /// ProductsForRecipes.
        /// </summary>
        public ICollection<Product>? ProductsForRecipe { get; set; }

        public RecipeItemViewModel EditableItem
        {
            get => _editableItem;
            set => SetProperty(ref _editableItem, value);
        }


        public ObservableCollection<IngredientAndSemiProductCustom>? Ingredients
        {
            get => _ingredients;
            set => SetProperty(ref _ingredients, value);
        }

        /// <summary>
        /// Raises CanCreateItem as well, because the create-or-update command's CanExecute watches
        /// that property.
        /// </summary>
        public IngredientAndSemiProductCustom? SelectedIngredient
        {
            get => _selectedIngredient;
            set
            {
                SetProperty(ref _selectedIngredient, value);
                OnPropertyChanged(nameof(CanCreateItem));
            }
        }

        public ObservableCollection<Product>? ProductsForRecipes
        {
            get => _productForRecipes;
            set => SetProperty(ref _productForRecipes, value);
        }

        /// <summary>
        /// Also raises CanSaveRecipe, because saving requires a chosen product.
        /// </summary>
        public Product? SelectedProductForRecipe
        {
            get => _selectedProductForRecipe;
            set
            {
                SetProperty(ref _selectedProductForRecipe, value);
                OnPropertyChanged(nameof(CanSaveRecipe));
            }
        }
        /// <summary>
        /// Zero counts are accepted and only negative ones block. For example, ConsumeCount 0 with
        /// LossCount 0 and an ingredient selected gives true.
        /// </summary>
        public bool CanCreateItem
        {
            get
            {
                if (SelectedIngredient == null)
                    return false;

                if (EditableItem.ConsumeCount < 0) 
                    return false;

                if (EditableItem.LossCount < 0)
                    return false;

                return true;
            }
        }

        /// <summary>
        /// True only when some row has ConsumeCount above zero and a product is selected. Three
        /// rows with ConsumeCount 0 keep saving disabled.
        /// </summary>
        public bool CanSaveRecipe
        {
            get
            {
                if (Items.Count > 0 && Items.Any(x => x.Entity.ConsumeCount > 0))
                {
                    return SelectedProductForRecipe != null;
                }
                return false;
            }
        }

        /// <summary>
        /// Holds the Id of the recipe being edited. It stays a new RecipeDto (Id 0) for a new
        /// recipe, and that Id picks create versus update on save.
        /// </summary>
        public RecipeDto? Recipe { get; set; }

        /// <summary>
        /// Guards ExecuteSaveRecipeCommand. Set on save start, cleared in CreateRecipe's finally,
        /// and set in OnDialogOpen's failure handler.
        /// </summary>
        public bool IsRunning { get; set; }

        #endregion

        #region commands

        public DelegateCommand CreateOrUpdateItemCommand { get; set; }
        public DelegateCommand<NumerationModel<RecipeItemViewModel>> DeleteCommand { get; set; }
        public DelegateCommand<NumerationModel<RecipeItemViewModel>> UpdateCommand { get; set; }
        public DelegateCommand SaveRecipeCommand { get; set; }

        #endregion

        #region ctor

        public CreateUpdateRecipeViewModel(
            ModalNavigationStore storeBase,
            HeigthWidthStore heigthWidthStore,
            IProductApiService productApiService,
            IIngredientApiSerivce ingredientApiSerivce,
            IAccountStore accountStore,
            IRecipeApiService recipeApiService
            ) : base(storeBase)
        {
            _heigthWidthStore = heigthWidthStore;
            _productApiService = productApiService;
            _ingredientApiSerivce = ingredientApiSerivce;
            _accountStore = accountStore;
            _recipeApiService = recipeApiService;

            // Dialog width is the window width minus half of OneSeventhOfHalfWidth. For example,
            // ActualWidth 1400 and OneSeventhOfHalfWidth 100 give 1350.
            Width = _heigthWidthStore.ActualWidth - _heigthWidthStore.OneSeventhOfHalfWidth / 2;
            Height = _heigthWidthStore.LayoutContentHeigth;

            Items = new ObservableCollection<NumerationModel<RecipeItemViewModel>>();

            // ObservesCanExecute re-evaluates only when PropertyChanged is raised for
            // CanCreateItem. That is why the setters and ResetValues raise it explicitly.
            CreateOrUpdateItemCommand = new DelegateCommand(ExecuteCreateOrUpdateItemCommand)
                .ObservesCanExecute(() => CanCreateItem);

            DeleteCommand = new DelegateCommand<NumerationModel<RecipeItemViewModel>>(ExecuteDeleteCommand);
            UpdateCommand = new DelegateCommand<NumerationModel<RecipeItemViewModel>>(ExecuteUpdateCommand);
            SaveRecipeCommand = new DelegateCommand(ExecuteSaveRecipeCommand)
                .ObservesCanExecute(() => CanSaveRecipe);

            LosseUnitTypes = new List<SuggestionAmount>
            {
                new SuggestionAmount { Symbol = "%", Value = 0 },
                new SuggestionAmount { Symbol = "ед", Value = 1 }
            };
            // Starts the first editable item on the Value 0 unit, the same way ResetValues does
            // later.
            EditableItem.SelectedUnitType = LosseUnitTypes.FirstOrDefault(x => x.Value == 0);
            Recipe = new RecipeDto();
        }


        #endregion

        #region methods

        /// <summary>
        /// Returns early while a save is in flight, so double clicks send one request. The API call
        /// runs on the thread pool.
        /// </summary>
        private void ExecuteSaveRecipeCommand()
        {
            if (IsRunning)
                return;
            IsRunning = true;
            Task.Run(CreateRecipe);
        }

        /// <summary>
        /// Sends PrepareModel's DTO to UpdateRecipe when Recipe.Id is positive, otherwise to
        /// CreateRecipe. On success it closes the dialog with Recipe. A failed result shows the
        /// message mapped from its ErrorCode.
        /// </summary>
        private async Task CreateRecipe()
        {
            try
            {
                var model = PrepareModel();
                Shared.Responses.Result result;
                if (Recipe.Id > 0)
                {
                    result = await _recipeApiService.UpdateRecipe(model);
                }
                else
                {
                    result = await _recipeApiService.CreateRecipe(model);
                }

                if (result.IsSuccess)
                {
                    CloseDialogOnSuccess(Recipe);
                    return;
                }
                MessageBox.Show(ErrorContainer.GetErrorMessage(result.ErrorCode));
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.Message);
            }
            finally
            {
                // Always re-enables saving, whether the call succeeded, returned an error or
                // threw.
                IsRunning = false;
            }

        }

        /// <summary>
        /// Loads a row into a fresh EditableItem rather than sharing the row's object, so the row
        /// keeps its values until the user confirms. Because UniqueId is copied, the next
        /// create-or-update finds and overwrites this same row.
        /// </summary>
        private void ExecuteUpdateCommand(NumerationModel<RecipeItemViewModel> model)
        {
            EditableItem = new RecipeItemViewModel
            {
                ConsumeCount = model.Entity.ConsumeCount,
                IsPercentUnitType = model.Entity.IsPercentUnitType,
                LossCount = model.Entity.LossCount,
                IngredientId = model.Entity.IngredientId,
                Title = model.Entity.Title,
                RecipeId = model.Entity.RecipeId,
                RecipeItemId = model.Entity.RecipeItemId,
                SelectedUnitType = LosseUnitTypes.FirstOrDefault(x => x.Symbol == model.Entity.SelectedUnitType.Symbol),
                UniqueId = model.Entity.UniqueId,
                UnitType = model.Entity.UnitType

            };

            // Resolves the row's ingredient from AllIngredients by IngredientId. Setting
            // SelectedIngredient also re-raises CanCreateItem.
            var ingredient = AllIngredients.FirstOrDefault(x => x.IngredientId == model.Entity.IngredientId);
            SelectedIngredient = ingredient;

        }
        /// <summary>
        /// Rows not yet saved (RecipeItemId 0) are dropped from the list. Saved rows are only
        /// flagged IsDeleted, so PrepareModel still sends them.
        /// </summary>
        private void ExecuteDeleteCommand(NumerationModel<RecipeItemViewModel> model)
        {
            if (model.Entity.RecipeItemId == 0)
            {
                Items.Remove(model);
            }
            else
            {
                model.Entity.IsDeleted = true;
            }
            OnPropertyChanged(nameof(CanCreateItem));
            OnPropertyChanged(nameof(CanSaveRecipe));
        }

        /// <summary>
        /// Three cases. A row with EditableItem's UniqueId is overwritten. Otherwise a non-deleted
        /// row with the same ingredient gets the new counts added, so consume 2 plus 3 becomes 5.
        /// Otherwise a new row is appended, numbered Items.Count + 1.
        /// </summary>
        private void ExecuteCreateOrUpdateItemCommand()
        {
            var tmp = Items.FirstOrDefault(x => x.Entity.UniqueId == EditableItem.UniqueId);

            if (tmp != null)
            {
                tmp.Entity.ConsumeCount = EditableItem.ConsumeCount;
                tmp.Entity.LossCount = EditableItem.LossCount;
                tmp.Entity.IsPercentUnitType = EditableItem.IsPercentUnitType;
                tmp.Entity.Title = SelectedIngredient.Title;
                tmp.Entity.IngredientId = SelectedIngredient.IngredientId;
                tmp.Entity.UnitType = EditableItem.UnitType;
                tmp.Entity.SelectedUnitType = EditableItem.SelectedUnitType;
            }
            else
            {
                var selectedItem = new RecipeItemViewModel
                {
                    ConsumeCount = EditableItem.ConsumeCount,
                    LossCount = EditableItem.LossCount,
                    IngredientId = SelectedIngredient.IngredientId,
                    Title = SelectedIngredient.Title,
                    IsPercentUnitType = EditableItem.IsPercentUnitType,
                    RecipeId = Recipe.Id,
                    SelectedUnitType = EditableItem.SelectedUnitType,
                    UnitType = EditableItem.UnitType
                };

                tmp = Items.Where(x => !x.Entity.IsDeleted)
                    .FirstOrDefault(x => x.Entity.IngredientId == SelectedIngredient.IngredientId);
                if (tmp == null)
                {
                    var model = NumerationModel<RecipeItemViewModel>.Create(selectedItem, Items.Count + 1);
                    Items.Add(model);
                }
                else
                {
                    tmp.Entity.ConsumeCount += EditableItem.ConsumeCount;
                    tmp.Entity.LossCount += EditableItem.LossCount;
                }
            }
           
            // Clears the form and re-raises both Can flags, because the rows and selection have
            // just changed.
            ResetValues();
        }

        /// <summary>
        /// Fills the two source lists that the suggestion filters search. Only products without a
        /// recipe are offered.
        /// </summary>
        private async Task Initialize()
        {
            var ingredients = await _ingredientApiSerivce.GetAllIngredients();
            AllIngredients = ingredients.Select(x => IngredientAndSemiProductCustom.Build(x));
            var products = await _productApiService.GetProductsWithoutRecipe();

            ProductsForRecipe = products.ToList();
        }

        /// <summary>
        /// Besides the selection, copies the ingredient's UnitType into EditableItem.
        /// </summary>
        public virtual void ExecuteSuggestionChosenCommand(ModernWpf.Controls.AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            if (args.SelectedItem != null)
            {
                SelectedIngredient = args.SelectedItem as IngredientAndSemiProductCustom;
                EditableItem.UnitType = SelectedIngredient.UnitType;
            }   
        }

        /// <summary>
        /// Case-insensitive substring match, so "sug" matches "Sugar". Blank text, or a call before
        /// AllIngredients has loaded, leaves the previous suggestions unchanged.
        /// </summary>
        public virtual void ExecuteTextChangedCommand(string text)
        {
            if (!string.IsNullOrWhiteSpace(text) && AllIngredients != null)
            {
                var items = AllIngredients.Where(x => x.Title.ToUpper().Contains(text.ToUpper()));
                Ingredients = new ObservableCollection<IngredientAndSemiProductCustom>(items);
            }
        }

        public void ExecuteSuggestionChosenForRecipeCommand(ModernWpf.Controls.AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            if (args.SelectedItem != null)
            {
                SelectedProductForRecipe = args.SelectedItem as Product;
            }
        }

        /// <summary>
        /// Same filtering as for ingredients, applied to ProductsForRecipe.
        /// </summary>
        public virtual void ExecuteTextChangedForRecipeCommand(string text)
        {
            if (!string.IsNullOrWhiteSpace(text) && ProductsForRecipe != null)
            {
                var items = ProductsForRecipe.Where(x => x.Title.ToUpper().Contains(text.ToUpper()));
                ProductsForRecipes = new ObservableCollection<Product>(items);
            }
        }

        /// <summary>
        /// A null model means create mode: only the lists are loaded and Recipe keeps Id 0.
        /// Otherwise the stored recipe is fetched, and its Id, CreatedAt and ProductId are copied
        /// into Recipe. Its rows become Items, numbered with a start argument of 0. The product and
        /// the IsNewRecipe flag are set on the UI dispatcher.
        /// </summary>
        public override void OnDialogOpen(RecipeDto model)
        {
            Task.Run(async () =>
            {
                await Initialize();

                if (model != null)
                {
                    var recipe = await _recipeApiService.GetRecipeWithIngredients(model.Id);
                    Recipe = new RecipeDto()
                    {
                        Id = recipe.Id,
                        CreatedAt = recipe.CreatedAt,
                        ProductId = recipe.ProductId
                    };

                    IEnumerable<NumerationModel<RecipeItemViewModel>> items =
                        NumerationModel<RecipeItemViewModel>.Build(RecipeItemViewModel.BuildIn(recipe.RecipeItems), 0);

                    Items = new ObservableCollection<NumerationModel<RecipeItemViewModel>>(items);
                    
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        SelectedProductForRecipe = new Product()
                        {
                            Id = recipe.Product.Id,
                            Title = recipe.Product.Title
                        };
                        IsNewRecipe = false;
                        OnPropertyChanged(nameof(IsNewRecipe));
                    });
                }
            }).ContinueWith(t =>
            {
                // Saving stays blocked when an existing recipe could not be loaded.
                if (model != null)
                    IsRunning = true;
                // This continuation runs only when the load task faulted, and it shows the
                // innermost exception's message.
                MessageBox.Show(t.Exception.GetBaseException().Message);
            }, TaskContinuationOptions.OnlyOnFaulted).ConfigureAwait(false);
        }

        /// <summary>
        /// Builds the request from the chosen product, the current account as WorkerId, and every
        /// row in Items, including rows flagged IsDeleted. Recipe.Id is included, so an update
        /// targets the loaded recipe.
        /// </summary>
        private RecipeDto PrepareModel()
        {
            return new RecipeDto
            {
                ProductId = SelectedProductForRecipe.Id,
                WorkerId = _accountStore.CurrentAccount.Id,
                RecipeItems = RecipeItemViewModel.BuildOut(Items.Select(x => x.Entity)).ToArray(),
                Id = Recipe.Id
            };
        }

        /// <summary>
        /// Replaces EditableItem with a blank item on the default unit and clears the ingredient.
        /// The UniqueId of the new item decides whether the next command call matches an existing
        /// row.
        /// </summary>
        private void ResetValues()
        {
            EditableItem = new RecipeItemViewModel
            {
                SelectedUnitType = LosseUnitTypes.FirstOrDefault(x => x.Value == 0)
            };
            SelectedIngredient = null;
            OnPropertyChanged(nameof(CanCreateItem));
            OnPropertyChanged(nameof(CanSaveRecipe));
        }
        #endregion
    }

}
