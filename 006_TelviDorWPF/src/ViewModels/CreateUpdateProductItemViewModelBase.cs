/*
 * Base for view models that build or edit a list of product line items of type TModel, with a
 * product picker backed by an auto-suggest box. The text-changed handler filters AllProducts into
 * Products and the suggestion handler sets SelectedProduct. The chosen product, count and price
 * then feed CreateOrUpdateItemCommand, whose enabled state follows CanCreateItem. Derived classes
 * supply the create, update and delete logic behind the three commands. EditableItemGuidId marks
 * which item is being edited.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Models.Infrastructure;
using ModernWpf.Controls;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace TelviDor.WPF.ViewModels
{
    public abstract class CreateUpdateProductItemViewModelBase<TModel> : ViewModelBase
    {
        /// <summary>
        /// Rows shown to the user, each wrapped in a NumerationModel; created empty by the
        /// constructor, so it is never null unless a caller replaces it.
        /// </summary>
        private ObservableCollection<NumerationModel<TModel>> _items;
        private DateTime _created;
        private string _title;
        private ObservableCollection<Product> _products;
        private Product _selectedProduct;
        private string _editableItemGuidId;
        private double _editableCount;
        private double _editablePrice;
        private string _autoSuggestedTextBoxText;
        private UnitType _unitType;

        /// <summary>
        /// Bound through UpdateCommand; the argument is the row the command was raised for.
        /// </summary>
        protected abstract void ExecuteUpdateCommand(NumerationModel<TModel> model);
        protected abstract void ExecuteDeleteCommand(NumerationModel<TModel> model);
        /// <summary>
        /// Runs only while CanCreateItem is true, because the command observes that property.
        /// </summary>
        protected abstract void ExecuteCreateOrUpdateItemCommand();

        public ObservableCollection<NumerationModel<TModel>> Items
        {
            get => _items;
            set => SetProperty(ref _items, value);
        }
        /// <summary>
        /// Full product source for suggestions; while it is null, typing does not filter anything.
        /// </summary>
        public IEnumerable<Product> AllProducts { get; set; }
        public DateTime Created
        {
            get => _created;
            set => SetProperty(ref _created, value);
        }
        public string Title
        {
            get => _title;
            set => SetProperty(ref _title, value);
        }
        public ObservableCollection<Product> Products
        {
            get => _products;
            set => SetProperty(ref _products, value);
        }    
        public Product SelectedProduct
        {
            get => _selectedProduct;
            set
            {
                SetProperty(ref _selectedProduct, value);
                // Notifies CanCreateItem so that a derived override based on the selected product
                // is re-read and the command's enabled state is refreshed.
                OnPropertyChanged(nameof(CanCreateItem));
            }
        }
        public string EditableItemGuidId
        {
            get => _editableItemGuidId;
            set
            {
                SetProperty(ref _editableItemGuidId, value);
                // IsEditing is derived from this id, so its change must be raised by hand.
                OnPropertyChanged(nameof(IsEditing));
            }
        }
        public double EditableCount
        {
            get => _editableCount;
            set
            {
                SetProperty(ref _editableCount, value);
                OnPropertyChanged(nameof(CanCreateItem));
            }
        }
        public double EditablePrice
        {
            get => _editablePrice;
            set
            {
                SetProperty(ref _editablePrice, value);
                OnPropertyChanged(nameof(CanCreateItem));
            }
        }
        public string AutoSuggestedTextBoxText
        {
            get => _autoSuggestedTextBoxText;
            set => SetProperty(ref _autoSuggestedTextBoxText, value);
        }

        public UnitType UnitType
        {
            get => _unitType;
            set => SetProperty(ref _unitType, value);
        }

        /// <summary>
        /// True for any id with visible characters; null, empty or whitespace means a new item is
        /// being entered.
        /// </summary>
        public bool IsEditing => !string.IsNullOrWhiteSpace(EditableItemGuidId);
        public DelegateCommand CreateOrUpdateItemCommand { get; set; }
        public DelegateCommand<NumerationModel<TModel>> DeleteCommand { get; set; }
        public DelegateCommand<NumerationModel<TModel>> UpdateCommand { get; set; }
        /// <summary>
        /// Defaults to true in this class; derived classes can override it to check the product,
        /// count and price.
        /// </summary>
        public virtual bool CanCreateItem { get; set; } = true;

        public CreateUpdateProductItemViewModelBase()
        {
            Items = new ObservableCollection<NumerationModel<TModel>>();
            // ObservesCanExecute re-queries CanExecute each time a CanCreateItem change is raised,
            // so the setters above drive the button state.
            CreateOrUpdateItemCommand = new DelegateCommand(ExecuteCreateOrUpdateItemCommand).ObservesCanExecute(() => CanCreateItem);
            DeleteCommand = new DelegateCommand<NumerationModel<TModel>>(ExecuteDeleteCommand);
            UpdateCommand = new DelegateCommand<NumerationModel<TModel>>(ExecuteUpdateCommand);
        }

        public virtual void ExecuteSuggestionChosenCommand(AutoSuggestBoxSuggestionChosenEventArgs args)
        {
            if (args.SelectedItem != null)
            {
                // An item that is not a Product becomes null here, which clears the selection.
                SelectedProduct = args.SelectedItem as Product;
            }
        }
        public virtual void ExecuteTextChangedCommand(string text)
        {
            if (AllProducts == null)
            {
                return;
            }

            // Whitespace or empty text keeps the previous suggestion list.
            if (!string.IsNullOrWhiteSpace(text))
            {
                // Both sides are upper-cased to match case-insensitively, e.g. "cab" matches a
                // title "Cabbage".
                var products = AllProducts.Where(x => x.Title.ToUpper().Contains(text.ToUpper()));
                Products = new ObservableCollection<Product>(products);
            }
        }
    }
}
