/*
 * Picks a menu-presentation view model for a MenuUIVersion and binds it to the order-operation
 * view model passed to the constructor. GetMenu resolves the concrete type from the service
 * provider, so whether a call returns a new or a shared instance depends on how that type is
 * registered. SetViewModel runs on every request, so a shared instance is rebound each time.
 */
using System;
using Microsoft.Extensions.DependencyInjection;
using TelviDor.Domain.Enumerations;
using TelviDor.WPF.ViewModels;

namespace TelviDor.WPF.Factory
{
    public class OrderUIMenuFactory
    {
        private readonly IOrderOperationViewModel _orderOperationViewModelBase;

        private readonly IServiceProvider _serviceProvider;
        public OrderUIMenuFactory(IOrderOperationViewModel orderOperationViewModelBase, IServiceProvider serviceProvider)
        {
            _orderOperationViewModelBase = orderOperationViewModelBase;
            _serviceProvider = serviceProvider;
        }
        public IMenuRepresentationViewModel GetMenu(MenuUIVersion menuUIVersion)
        {
            IMenuRepresentationViewModel targetModel;
            switch (menuUIVersion)
            {
                case MenuUIVersion.DEFAULT:
                    targetModel = _serviceProvider.GetRequiredService<DefaultMenuPresentaionViewModel>();
                    break;
                case MenuUIVersion.NESTED:
                    targetModel = _serviceProvider.GetRequiredService<NestedMenuPresentationViewModel>();
                    break;

                default:
                    // Any enum value without a case here, including an integer cast to
                    // MenuUIVersion, ends in an ArgumentException with no message.
                    throw new ArgumentException();
            }
            targetModel.SetViewModel(_orderOperationViewModelBase);
            return targetModel;
        }
    }
}
