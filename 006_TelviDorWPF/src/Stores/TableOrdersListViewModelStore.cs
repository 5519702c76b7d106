/*
 * Caches a TableOrdersListViewModel resolved from the service provider and replaces it only after
 * ReloadViewModel has set a one-shot reload flag.
 */
using System;
using ModernWpf.Controls;
using Microsoft.Extensions.DependencyInjection;
using TelviDor.WPF.ViewModels;

namespace TelviDor.WPF.Stores
{
    public class TableOrdersListViewModelStore
    {
        private TableOrdersListViewModel _viewModel;
        private readonly IServiceProvider _serviceProvider;
        private bool _reload = false;

        public TableOrdersListViewModelStore(IServiceProvider serviceProvider)
        {
            _serviceProvider = serviceProvider;
        }

        public TableOrdersListViewModel GetViewModel()
        {
            // _viewModel is assigned only here, so GetViewModel returns null until ReloadViewModel
            // has been called at least once.
            if (_reload)
            {
                // The replaced instance unsubscribes before it is dropped.
                _viewModel?.UnSubscribe();
                _viewModel = _serviceProvider.GetRequiredService<TableOrdersListViewModel>();
                _reload = false;
            }

            return _viewModel;
        }

        public void ReloadViewModel() => _reload = true;
    }
}
