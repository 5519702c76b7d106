/*
 * Carries a CartOrderStore and two optional callbacks to a navigation target. Both callbacks stay
 * null when not passed, so callers must check them before invoking.
 */
using TelviDor.WPF.Stores;
using System;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class OrderNavigationParameter
    {
        public OrderNavigationParameter(CartOrderStore store, Action onSuccess = null, Action onReturn = null)
        {
            Store = store;
            OnSuccess = onSuccess;
            OnReturn = onReturn;
        }

        public CartOrderStore Store { get; set; }
        public Action OnSuccess { get; set; }
        public Action OnReturn { get; set; }
    }
}
