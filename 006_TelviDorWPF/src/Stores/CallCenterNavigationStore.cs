/*
 * Subclasses NavigationStoreBase with only an empty constructor, so each instance behaves exactly
 * like the base store.
 */
using TelviDor.Shared;
using TelviDor.WPF.UICore.Services;
using TelviDor.Domain.Entities;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.Domain.GlobalConstant;
using System.Collections.Concurrent;

namespace TelviDor.WPF.Stores
{
    public class CallCenterNavigationStore : NavigationStoreBase
    {
        public CallCenterNavigationStore()
        {

        }
    }
}
