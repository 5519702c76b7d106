using TelviDor.Synchronization.Api.Contracts.Models;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Services
{
    /// <summary>
    /// Applies a menu received from WebEvnovik.
    /// </summary>
    public interface IWebEvnovikMenuService
    {
        /// <summary>
        /// updateImage says whether images are updated as well.
        /// </summary>
        Task HandleWebEvnovikMenu(WebEvnovikMenu menu, bool updateImage);
    }
}
