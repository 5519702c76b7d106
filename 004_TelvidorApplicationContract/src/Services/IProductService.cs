/*
 * Declares menu reads: the kiosk menu, the desktop menu, and a desktop menu for one product group
 * id.
 */
using TelviDor.Shared.DTO;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IProductService
    {
        Task<KioskMenu> GetKioskMenu();
        Task<DesktopMenu> GetDesktopProducts();
        Task<DesktopMenu> GetDesktopProductByProductGroupId(int id);
    }
}
