/*
 * Mirrors on the UI thread the list of table orders awaiting a table, loaded from the order API
 * and kept current by two SignalR events. Every change, whether a full reload, an addition or a
 * release, happens inside a _uiDispatcher call that ends by raising OrdersChanged. Listeners
 * therefore run on the UI thread after the collection is updated.
 */
using TelviDor.API.Interfaces;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Services;
using TelviDor.WPF.ViewModels;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WPF.Stores
{
    public class AwaitingTableOrderStore : IDisposable
    {
        private readonly IOrderApiService _orderApiService;
        private readonly SignalRService _signalRService;
        private readonly IUiDispatcher _uiDispatcher;
        /// <summary>
        /// Written only inside _uiDispatcher calls; Orders exposes it as an IEnumerable without the
        /// mutating members.
        /// </summary>
        private ObservableCollection<AwaitingTableViewModel> _orders;
        public IEnumerable<AwaitingTableViewModel> Orders => _orders;
        public event Action OrdersChanged;

        /// <summary>
        /// Subscribes at construction, so pushes that arrive before LoadInitials are added and then
        /// replaced by the loaded list.
        /// </summary>
        public AwaitingTableOrderStore(SignalRService signalRService, IUiDispatcher uiDispatcher, IOrderApiService orderApiService)
        {
            _orderApiService = orderApiService;
            _signalRService = signalRService;
            _uiDispatcher = uiDispatcher;

            _signalRService.TableOrderAwaitingEvent += TableOrderAwaitingEventHandler;
            _signalRService.AwaitingTableOrderReleasedEvent += AwaitingTableOrderReleasedEventHandler;

            _orders = new ObservableCollection<AwaitingTableViewModel>();
        }

        /// <summary>
        /// Removes entries whose OrderId matches the released order; OrdersChanged fires even when
        /// nothing matched.
        /// </summary>
        private void AwaitingTableOrderReleasedEventHandler(AwatingTableReleasedDto awatingTableDto)
        {
            _uiDispatcher.Invoke(() =>
            {
                _orders.Remove(t => t.OrderId == awatingTableDto.OrderId);
                OrdersChanged?.Invoke();
            });
        }

        /// <summary>
        /// Clears and refills the collection in one dispatcher call once the API returns; if the
        /// API throws, the existing entries stay in place.
        /// </summary>
        public async Task LoadInitials()
        {
            IEnumerable<AwatingTableDto> tables = await _orderApiService.GetAwaitingTables();

            _uiDispatcher.Invoke(() =>
            {
                _orders.Clear();
                _orders.AddRange(tables.Select(t => new AwaitingTableViewModel(t)));
                OrdersChanged?.Invoke();
            });
        }

        /// <summary>
        /// Appends one view model per pushed DTO.
        /// </summary>
        private void TableOrderAwaitingEventHandler(AwatingTableDto awatingTableDto)
        {
            _uiDispatcher.Invoke(() =>
            {
                _orders.Add(new AwaitingTableViewModel(awatingTableDto));
                OrdersChanged?.Invoke();
            });
        }
        public void Dispose()
        {
            _signalRService.TableOrderAwaitingEvent -= TableOrderAwaitingEventHandler;
            _signalRService.AwaitingTableOrderReleasedEvent -= AwaitingTableOrderReleasedEventHandler;
        }
    }
    /// <summary>
    /// Copies the DTO fields once at construction. Only IsBussy raises change notifications through
    /// SetProperty, so it is the one value a binding sees change in place.
    /// </summary>
    public class AwaitingTableViewModel : ViewModelBase
    {
        public AwaitingTableViewModel(AwatingTableDto awatingTableDto)
        {
            CreatedAt = awatingTableDto.CreatedAt;
            Hall = awatingTableDto.Hall;
            Table = awatingTableDto.Table;
            Total = awatingTableDto.Total;
            ExternalName = awatingTableDto.ExternalName;
            OrderId = awatingTableDto.OrderId;
            TableId = awatingTableDto.TableId;
            IsTableDeleted = awatingTableDto.IsTableDeleted;
        }
        public DateTime CreatedAt { get; set; }
        public string Hall { get; set; }
        public string Table { get; set; }
        public decimal Total { get; set; }
        public string ExternalName { get; set; }
        public int OrderId { get; set; }
        public int TableId { get; set; }
        public bool IsTableDeleted { get; set; }

        private bool _isBussy;

        public bool IsBussy
        {
            get { return _isBussy; }
            set { SetProperty(ref _isBussy, value); }
        }
    }
}
