/*
 * Supplies fixed lists of enum values, each paired with a localized resource string, for use as
 * selection options. Four cached properties build their list on first read through the matching
 * Generate method and keep it in a static field, and later reads return that stored sequence.
 * GenerateHeaderDisplay and GenerateTransactionType have no cached property and build a new
 * sequence on every call. Each Generate method is an iterator, so its EnumItem objects are created
 * only when the sequence is enumerated.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared;
using TelviDor.WPF.Properties;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TelviDor.WPF.Models.Infrastructure
{
    /// <summary>
    /// The static fields are caches shared by the whole application domain. A null field means its
    /// list has not been built yet.
    /// </summary>
    public static class EnumItemStorage
    {
        private static IEnumerable<EnumItem<PrintProductPropertyItem>> _printProductPropertyItem;
        private static IEnumerable<EnumItem<WorkerType>> _workerTypes;
        private static IEnumerable<EnumItem<FontAttributesForXamarin>> _fontAttributesForXamarintypes;
        private static IEnumerable<EnumItem<AutoNavigateTableMethod>> _autoNavigateTableMethod;


        public static IEnumerable<EnumItem<PrintProductPropertyItem>> PrintProductPropertyItems
        {
            get
            {
                if (_printProductPropertyItem == null)
                {
                    // ToList runs the iterator once, so every later read returns the same two
                    // EnumItem instances instead of running the generator again.
                    _printProductPropertyItem = GeneratePrintProductPropertyItems().ToList();
                }

                return _printProductPropertyItem;
            }
        }
        public static IEnumerable<EnumItem<WorkerType>> WorkerTypes
        {
            get
            {
                if (_workerTypes == null)
                {
                    // The iterator itself is stored, not a list. Each enumeration of WorkerTypes
                    // therefore runs GenerateWorkerTypes again and yields new EnumItem objects,
                    // reading the resource strings at that moment.
                    _workerTypes = GenerateWorkerTypes();
                }

                return _workerTypes;
            }
        }
        public static IEnumerable<EnumItem<FontAttributesForXamarin>> FontAttributesForXamarintypes
        {
            get
            {
                if (_fontAttributesForXamarintypes == null)
                {
                    // Like WorkerTypes, this keeps the iterator, so items are rebuilt on each
                    // enumeration.
                    _fontAttributesForXamarintypes = GenerateFontAttributesForXamarinTypes();
                }

                return _fontAttributesForXamarintypes;
            }
        }
        public static IEnumerable<EnumItem<AutoNavigateTableMethod>> AutoNavigateTableMethods
        {
            get
            {
                if (_autoNavigateTableMethod == null)
                {
                    _autoNavigateTableMethod = GenerateAutoNavigateTable();
                }

                return _autoNavigateTableMethod;
            }
        }


        /// <summary>
        /// The order of the yield statements sets the order of the options: Count comes first, then
        /// Total.
        /// </summary>
        public static IEnumerable<EnumItem<PrintProductPropertyItem>> GeneratePrintProductPropertyItems()
        {
            yield return new EnumItem<PrintProductPropertyItem>(Resources.Quantity, PrintProductPropertyItem.Count);
            yield return new EnumItem<PrintProductPropertyItem>(Resources.Total, PrintProductPropertyItem.Total);
        }
        public static IEnumerable<EnumItem<WorkerType>> GenerateWorkerTypes()
        {
            yield return new EnumItem<WorkerType>(Resources.Waiter, WorkerType.Waiter);
            yield return new EnumItem<WorkerType>(Resources.Cashier, WorkerType.Cashier);
            yield return new EnumItem<WorkerType>(Resources.Admin, WorkerType.Admin);
            yield return new EnumItem<WorkerType>(Resources.Warehouseman, WorkerType.Warehouseman);
            yield return new EnumItem<WorkerType>(Resources.Courier, WorkerType.Courier);
            yield return new EnumItem<WorkerType>(Resources.InternalEmployee, WorkerType.InternalEmployee);
        }
        public static IEnumerable<EnumItem<FontAttributesForXamarin>> GenerateFontAttributesForXamarinTypes()
        {
            yield return new EnumItem<FontAttributesForXamarin>(Resources.None, FontAttributesForXamarin.None);
            yield return new EnumItem<FontAttributesForXamarin>(Resources.Bold, FontAttributesForXamarin.Bold);
            yield return new EnumItem<FontAttributesForXamarin>(Resources.Italic, FontAttributesForXamarin.Italic);
        }
        public static IEnumerable<EnumItem<AutoNavigateTableMethod>> GenerateAutoNavigateTable()
        {
            yield return new EnumItem<AutoNavigateTableMethod>(Resources.All, AutoNavigateTableMethod.All);
            yield return new EnumItem<AutoNavigateTableMethod>(Resources.OpenTables, AutoNavigateTableMethod.AllOpenTable);
            yield return new EnumItem<AutoNavigateTableMethod>(Resources.LastTable, AutoNavigateTableMethod.LastTable);
            yield return new EnumItem<AutoNavigateTableMethod>(Resources.AllMyTables, AutoNavigateTableMethod.MyTables);
        }
        public static IEnumerable<EnumItem<HeaderDisplay>> GenerateHeaderDisplay()
        {
            yield return new EnumItem<HeaderDisplay>(Resources.Header, HeaderDisplay.Tilte);
            yield return new EnumItem<HeaderDisplay>(Resources.Progress, HeaderDisplay.ProgressBar);
        }
        public static IEnumerable<EnumItem<PaymentTransactionType>> GenerateTransactionType()
        {
            yield return new EnumItem<PaymentTransactionType>(Resources.Income, PaymentTransactionType.Income);
            yield return new EnumItem<PaymentTransactionType>(Resources.Expense, PaymentTransactionType.Expense);
        }

    }
}
