/*
 * Lets the user link a product to a recipe through a dialog. The user picks both from suggestion
 * lists typed into search boxes and gives the recipe a title. The constructor starts loading every
 * product in the background. The text-changed handlers filter the loaded lists case-insensitively
 * into the observable Products and Recipes collections that feed the suggestions. The
 * suggestion-chosen handlers store the pick and refresh CanConfirm. Confirm warns when a recipe
 * already points at the chosen product, then posts the link with overwrite on and closes the
 * dialog only if the service reports success.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Models;
using TelviDor.WPF.Stores;
using ModernWpf.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using TelviDor.WPF.Properties;

namespace TelviDor.WPF.ViewModels
{
    public class AttachProductToRecipeViewModel : ItemDialogViewModelBase<Recipe>
    {
        private ObservableCollection<Product> _products;
        private readonly IRecipeApiService _recipeApiService;
        private ObservableCollection<Recipe> _recipes;
        private string _recipeTitle;

        /// <summary>
        /// Filled on a background thread once loading finishes. Until then, filtering products
        /// finds nothing.
        /// </summary>
        public IEnumerable<Product> AllProducts { get; set; }
        public IEnumerable<Recipe> AllRecipes { get; set; }

        public ObservableCollection<Product> Products
        {
            get => _products;
            set => SetProperty(ref _products, value);
        }

        public Product SelectedProduct { get; set; }
        public Recipe SelectedRecipe { get; set; }

        public ObservableCollection<Recipe> Recipes
        {
            get => _recipes;
            set => SetProperty(ref _recipes, value);
        }

        public string RecipeTitle
        {
            get => _recipeTitle;
            set
            {
                SetProperty(ref _recipeTitle, value);
                OnPropertyChanged(nameof(CanConfirm));
            }
        }

        /// <summary>
        /// True only when a product and a recipe are chosen and the title has non-whitespace text,
        /// so a title of "   " keeps confirm disabled. SelectedProduct and SelectedRecipe raise no
        /// change notification, so the suggestion handlers raise CanConfirm themselves.
        /// </summary>
        public override bool CanConfirm
        {
            get
            {
                if (SelectedProduct == default(Product))
                {
                    return false;
                }

                if (SelectedRecipe == default(Recipe))
                {
                    return false;
                }

                if (string.IsNullOrWhiteSpace(RecipeTitle))
                {
                    return false;
                }

                return true;
            }
        }

        public AttachProductToRecipeViewModel(ModalNavigationStore modalNavigationStore, 
            IRecipeApiService recipeApiService,
            IProductApiService productApiService) : base(modalNavigationStore)
        {
            _recipeApiService = recipeApiService;
            AllProducts = Enumerable.Empty<Product>();

            // The load is not awaited, so the constructor returns before any products arrive. A
            // null result becomes an empty sequence so later filtering never meets null. A failure
            // shows an error box and leaves AllProducts empty.
            Task.Run(async () =>
            {
                try
                {
                    var products = await productApiService.GetAllProducts();
                    AllProducts = products ?? Enumerable.Empty<Product>();
                }
                catch (Exception ex)
                {
                    System.Windows.Forms.MessageBox.Show(ex.Message, Resources.CannotAttach,
                        System.Windows.Forms.MessageBoxButtons.OK,
                        System.Windows.Forms.MessageBoxIcon.Error);
                }
            });

            Title = Resources.AttachProduct;
        }

        public override async Task ExecuteConfirmCommand()
        {
            // The overwrite question appears only when some recipe's ProductId equals the chosen
            // product's Id. Answering No returns without calling the API.
            if (AllRecipes.Any(x => x.ProductId == SelectedProduct.Id))
            {
                if (System.Windows.Forms.MessageBox.Show($"{Resources.ProductAlreadyAttached}\n{Resources.WantToOverwrite}",
                        Resources.CannotAttach, System.Windows.Forms.MessageBoxButtons.YesNo,
                        System.Windows.Forms.MessageBoxIcon.Question) == System.Windows.Forms.DialogResult.No)
                {
                    return;
                }
            }

            // OverWrite is always sent as true, because reaching this call means either there was
            // no conflict or the user agreed to replace it. When the service returns false, the
            // dialog stays open with the entries kept.
            if (await  _recipeApiService.AttachProductToRecipe(new ProductRecipeAttachModel
            {
                ProductId = SelectedProduct.Id,
                RecipeId = SelectedRecipe.Id,
                RecipeTitle = RecipeTitle,
                OverWrite = true
            }))
            {
                CloseDialogOnSuccess(null);
            }
        }

        public virtual void ExecuteSuggestionChosenCommand(
            AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            // A null item leaves the previous product in place, and "as" gives null when the item
            // is not a Product.
            if (args.SelectedItem != null)
            {
                SelectedProduct = args.SelectedItem as Product;
            }

            OnPropertyChanged(nameof(CanConfirm));
        }

        public virtual void ExecuteTextChangedCommand(string text)
        {
            // Blank text returns early, so the previous suggestion list stays as it was instead of
            // being cleared.
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            // Both sides are upper-cased for a case-insensitive substring match, so "mil" finds
            // "Milk". A new collection is built on each keystroke, so the binding sees one
            // replacement.
            var products = AllProducts.Where(x => x.Title.ToUpper().Contains(text.ToUpper()));
            Products = new ObservableCollection<Product>(products);
        }

        public virtual void ExecuteRecipeSuggestionChosenCommand(
            AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            if (args.SelectedItem != null)
            {
                SelectedRecipe = args.SelectedItem as Recipe;
            }

            OnPropertyChanged(nameof(CanConfirm));
        }

        public virtual void ExecuteRecipeTextChangedCommand(string text)
        {
            if (string.IsNullOrWhiteSpace(text))
            {
                return;
            }

            // Recipes use the same matching as products, but over AllRecipes.
            var recipes = AllRecipes.Where(x => x.Title.ToUpper().Contains(text.ToUpper()));
            Recipes = new ObservableCollection<Recipe>(recipes);
        }
    }
}
