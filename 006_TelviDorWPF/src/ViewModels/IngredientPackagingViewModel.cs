/*
 * Edits the list of packagings for one ingredient. Initialize loads the ingredient and its
 * packages once, and later calls are ignored. Rows can then be added, deleted or given a new unit
 * type. Deleted rows that were already saved have their ids collected in DeletedPackages.
 * ValidatePackages checks the whole list before a save and returns the first problem found as a
 * message.
 */
using TelviDor.API.ApiServices;
using TelviDor.Domain.Entities;
using TelviDor.Shared.ApiClientModels;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Commands;
using TelviDor.WPF.Commands.Base;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.ViewModels;
using ModernWpf.Controls;
using Prism.Commands;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;

namespace TelviDor.WPF.ViewModels
{
    public class IngredientPackagingViewModel : ViewModelBase, IIngredientPackageViewModel
    {
        /// <summary>
        /// Set by the first Initialize call, so reopening with other data does not reload or
        /// duplicate rows.
        /// </summary>
        private bool _initialized;

        public ICommand DeletePackageCommand { get; set; }
        public ICommand CreateNewPackageCommand { get; set; }
        public ObservableCollection<ScalableIngredientPackageItem> PackageItems { get; set; }
        /// <summary>
        /// Ids of saved packages the user removed; new unsaved rows are never added here.
        /// </summary>
        public List<int> DeletedPackages { get; set; }
        public IngredientDto Ingredient { get; set; }
        public ScalableIngredientPackageItem SelectedPackage { get; set; }

        public IngredientPackagingViewModel()
        {
            PackageItems = new ObservableCollection<ScalableIngredientPackageItem>();
            DeletePackageCommand = new DelegateCommand(DeletePackage);
            CreateNewPackageCommand = new DelegateCommand(CreateNewPackage);
            DeletedPackages = new List<int>();
        }

        /// <summary>
        /// Relabels every existing row with the new unit title, keeping rows in step when the
        /// ingredient's unit changes.
        /// </summary>
        public void ChangeUnitType(UnitType unitType)
        {
            foreach (var packageItem in PackageItems)
            {
                packageItem.UnitType = unitType.Title;
            }
        }

        private void CreateNewPackage()
        {
            // A new row inherits the ingredient's current unit title, or null if it has none. This
            // depends on Initialize having set Ingredient.
            PackageItems.Add(new ScalableIngredientPackageItem() { UnitType = Ingredient.UnitType?.Title });
        }

        /// <summary>
        /// A null package list is skipped, but the ingredient is still stored, so later commands
        /// and validation have it.
        /// </summary>
        public void Initialize(IngredientDto data)
        {
            if(_initialized)
            {
                return;
            }

            _initialized = true;
            if (data.Packages != null)
            {
                InitializeCollection(data.Packages);
            }

            Ingredient = data;
        }

        protected void InitializeCollection(IEnumerable<IngredientPackageDto> ingredientPackageDtos)
        {
            var selectedIngredients = ingredientPackageDtos.Select(t => new ScalableIngredientPackageItem(t.Id, t.UnitType, t.Tare,
                                t.Title, t.Coefficient, t.Netto, t.Brutto, t.BarCode));
            PackageItems.AddRange(selectedIngredients);
        }

        /// <summary>
        /// Does nothing without a selection. A saved row's id is remembered before the row leaves
        /// the collection.
        /// </summary>
        private void DeletePackage()
        {
            if(SelectedPackage == null)
            {
                return;
            }

            if(SelectedPackage.Id > 0)
            {
                DeletedPackages.Add(SelectedPackage.Id);
            }

            PackageItems.Remove(SelectedPackage);
        }

        /// <summary>
        /// Returns false with the first error found. Duplicate barcodes are checked across all rows
        /// first, ignoring blank ones. After that, each row is checked in order, and errors other
        /// than duplicates share one generic message.
        /// </summary>
        public bool ValidatePackages(out string errorMessage)
        {
            errorMessage = string.Empty;
            var defaultErrorMessage = "Данные не валидны";

            // Two rows with the same non-blank barcode fail; several rows with blank barcodes
            // pass.
            if (PackageItems.Where(t => !string.IsNullOrWhiteSpace(t.BarCode)).GroupBy(t => t.BarCode).Any(t => t.Count() > 1))
            {
                errorMessage = Properties.Resources.CustombarCodeUnqiueConstraint;
                return false;
            }

            foreach (var item in PackageItems)
            {
                if (string.IsNullOrWhiteSpace(item.Title))
                {
                    errorMessage = defaultErrorMessage;
                    return false;
                }

                if(item.Coefficient < 0)
                {
                    errorMessage = defaultErrorMessage;
                    return false;
                }

                // Weight rules apply only when the ingredient uses scales. For example, tare 0.2
                // and brutto 0.2 fails because brutto must exceed tare, and netto 0 fails.
                if(Ingredient.UseScalesForInventory)
                {
                    if(item.Brutto <= item.Tare || item.Netto <= 0)
                    {
                        errorMessage = defaultErrorMessage;
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
