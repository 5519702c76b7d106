/*
 * Asynchronous setup entry point for values used in call-center mode.
 */
using System.Threading.Tasks;

namespace TelviDor.WPF.Services
{
    public interface ICallCenterValueController
    {
        Task Initialize();
    }
}
