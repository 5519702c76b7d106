/*
 * Holds the state shown on a table's order tile, layered on OrderBase: table and hall identity,
 * busy and has-order flags, guest count, waiter name and printed flag. Most of the mutable fields
 * notify through SetProperty. TableInfo is computed from OrderNumber and Created and has no
 * setter, so its change must be raised explicitly. ClassPropertyChanged is overridden so that any
 * change reported through it refreshes TableInfo and GuestCount. Clone copies the listed values
 * into a new instance through the property setters.
 */
using TelviDor.WPF.Models.ViewModels;
using System.Runtime.CompilerServices;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class TableOrder : OrderBase
    {
        private bool _isBusyTable;
        private bool _hasOrder;
        private int _guestCount;
        private string _workerFIO;
        private bool _printed;

        public int TableModelId { get; set; }
        public string TableTitle { get; set; }
        public HallViewModelBase Hall { get; set; }
        public int HallId { get; set; }

        public bool HasOrder
        {
            get => _hasOrder;
            set => SetProperty(ref _hasOrder, value);
        }
        public int Priority { get; set; }
        public int OrderItemCount { get; set; }
        public bool IsTableBusy
        {
            get => _isBusyTable;
            set => SetProperty(ref _isBusyTable, value);
        }

        public int GuestCount
        {
            get => _guestCount;
            set => SetProperty(ref _guestCount, value);
        }

        public int WorkerCreatedId { get; set; }

        public string WorkerFIO
        {
            get => _workerFIO;
            set => SetProperty(ref _workerFIO, value);
        }

        public bool Printed
        {
            get => _printed; set
            {
                SetProperty(ref _printed, value);
            }
        }

        /// <summary>
        /// With OrderNumber 12 this gives "# 12 / " followed by the creation day.month and
        /// hours:minutes.
        /// </summary>
        public string TableInfo => $"# {OrderNumber} / {Created:dd.MM HH:mm}";


        /// <summary>
        /// меняется на каждое изменение, используется для быстрого обновления кнопки
        /// </summary>
        public override void ClassPropertyChanged([CallerMemberName] string name = null)
        {
            // The name argument is ignored. Whatever property is reported, the same two
            // notifications fire.
            UpdateTableInfoAndGuest();
        }

        public void UpdateTableInfoAndGuest()
        {
            OnPropertyChanged(nameof(TableInfo));
            // GuestCount is raised again even though its setter already notifies, so every call
            // refreshes its bindings.
            OnPropertyChanged(nameof(GuestCount));
        }

        public override string ToString()
        {
            // A null TableTitle gives an empty string instead of null.
            return TableTitle ?? "";
        }

        public TableOrder Clone()
        {
            // Object initializer assignments go through the setters, so the SetProperty-backed
            // properties notify on the new instance as they are set.
            return new TableOrder
            {
                Created = Created,
                GuestCount = GuestCount,
                Hall = Hall,
                HallId = HallId,
                HasOrder = HasOrder,
                IsTableBusy = IsTableBusy,
                OrderId = OrderId,
                OrderItemCount = OrderItemCount,
                OrderNumber = OrderNumber,
                Priority = Priority,
                TableModelId = TableModelId,
                TableTitle = TableTitle,
                Total = Total,
                WorkerCreatedId = WorkerCreatedId,
                WorkerFIO = WorkerFIO,
            };
        }

    }
}
