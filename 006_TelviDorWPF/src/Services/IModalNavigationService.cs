/*
 * Declares modal navigation that passes a T in and reports back through a callback.
 */
using System;

namespace TelviDor.WPF.Services
{
    public interface IModalNavigationService<T>
    {
        void Navigate(T value, Action<ModelDialogParameter<T>> callback);
    }
}
