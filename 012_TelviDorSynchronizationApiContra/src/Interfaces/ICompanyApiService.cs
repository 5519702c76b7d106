/*
 * Declares one call that returns the list of company connections and takes no arguments.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using TelviDor.Synchronization.Api.Contracts.Models;

namespace TelviDor.Synchronization.Api.Contracts.Interfaces
{
    public interface ICompanyApiService
    {
        Task<List<CompanyConnection>> GetCompanyConnectionsList();
    }
}
