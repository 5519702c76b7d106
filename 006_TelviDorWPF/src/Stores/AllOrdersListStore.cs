/*
 * Subclasses NavigationStoreBase without adding any members, so all of its behaviour comes from
 * that base class.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.GlobalConstant;
using TelviDor.Shared;
using TelviDor.WPF.Models.ViewModels;
using TelviDor.WPF.UICore;

namespace TelviDor.WPF.Stores
{
    public class AllOrdersListStore : NavigationStoreBase
    {
        public AllOrdersListStore()
        {

        }
    }
}
