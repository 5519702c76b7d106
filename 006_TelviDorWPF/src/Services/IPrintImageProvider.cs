/*
 * Declares one awaitable step that loads images, returning no result.
 */
using System.Threading.Tasks;

namespace TelviDor.WPF.Services
{
    public interface IPrintImageProvider
    {
        Task LoadImages();
    }
}
