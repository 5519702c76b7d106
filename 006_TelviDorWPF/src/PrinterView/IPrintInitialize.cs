/*
 * Builds a printable FlowDocument asynchronously from a model of type T.
 */
using System.Threading.Tasks;
using System.Windows.Documents;

namespace TelviDor.WPF.PrinterView
{
    public interface IPrintInitialize<T>
    {
        Task<FlowDocument> Initialize(T model);
    }
}
