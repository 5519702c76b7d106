/*
 * Declares menu loading, either the full menu or one built from a list of product ids.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.Synchronization.Api.Contracts
{

    public interface ISynchronizationCategoryApiService
    {
        Task<WebEvnovikMenu> LoadWebEvnovikMenu();
        Task<WebEvnovikMenu> GetMenuByProductsId(IEnumerable<int> productsIdList);
    }

}
