/*
 * Holds two counters, for notifications and for products out of limit, that bound views can read.
 * It also exposes an event carrying a count, a navigation command property and a
 * NavigationBarViewModel reference. The constructor only stores the product and warehouse services
 * and the service provider. It also reads the registry provider's IsCallCenter value once and
 * drops the result.
 */
using TelviDor.API.Interfaces;
using TelviDor.Domain.Entities;
using TelviDor.Shared.Services;
using ModernWpf.Controls;
using Prism.Commands;
using System;
using System.Windows.Shell;
using TelviDor.Domain.Entities.Common;
using TelviDor.Shared.DTO;
using ModernWpf.Controls.Primitives;
using System.Timers;

namespace TelviDor.WPF.ViewModels
{
    public class NotificationViewModel : ViewModelBase
    {
        private readonly IProductApiService _productApiService;
        private readonly IWarehouseApiService _warehouseApiService;
        private readonly IServiceProvider _serviceProvider;

        private bool _loop = true;

        private int _notificationsCount;
        private int _outLimitProductsCount;

        public NavigationBarViewModel ViewModel { get; set; }
        public event Action<int> NotificationsCountChanged;
        /// <summary>
        /// The setter raises change notification through SetProperty; it does not raise
        /// NotificationsCountChanged.
        /// </summary>
        public int NotificationsCount
        {
            get => _notificationsCount;
            set => SetProperty(ref _notificationsCount, value);
        }

        public int OutLimitProductsCount
        {
            get => _outLimitProductsCount;
            set => SetProperty(ref _outLimitProductsCount, value);
        }

        public DelegateCommand NavigateProductsListViewCommand { get; set; }

        public NotificationViewModel(
            IProductApiService productApiService,
            IRegEditValueProvider regEditValueProvider,
            IWarehouseApiService warehouseApiService,
            IServiceProvider serviceProvider)
        {
            _productApiService = productApiService;
            _warehouseApiService = warehouseApiService;
            _serviceProvider = serviceProvider;
            // The value is discarded, so the property read is the only effect of this line.
            _ = regEditValueProvider.IsCallCenter;
        }
    }
}
