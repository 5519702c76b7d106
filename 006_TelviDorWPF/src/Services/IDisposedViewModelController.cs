/*
 * Called when a table operation is being disposed; caller-info attributes fill lineNumber and
 * sourceFilePath automatically.
 */
using System.Runtime.CompilerServices;

namespace TelviDor.WPF.Services
{
    public interface IDisposedViewModelController
    {
        void TableOperationIsBeingDisposed(int tableId, [CallerLineNumber] int lineNumber = 0, [CallerFilePath] string sourceFilePath="");
    }
}
