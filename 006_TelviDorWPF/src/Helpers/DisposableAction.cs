/*
 * Runs a supplied action the first time Dispose is called, so a using block can carry out cleanup;
 * later calls do nothing.
 */
using System;

namespace TelviDor.WPF.Helpers
{
    public sealed class DisposableAction : IDisposable
    {
        private readonly Action _onDispose;
        private bool _disposed;

        public DisposableAction(Action onDispose)
        {
            _onDispose = onDispose ?? throw new ArgumentNullException(nameof(onDispose));
        }

        public void Dispose()
        {
            if (_disposed)
                return;

            // The flag is set before the action runs, so an action that throws is still never run
            // a second time.
            _disposed = true;
            _onDispose();
        }
    }
}
