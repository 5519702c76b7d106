/*
 * Contract for looking up products by terminal and icps codes and for validating marked products.
 */
using TelviDor.VCR.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.VCR.Interfaces
{
    public interface ITasnifSoliqApiService
    {
        Task<TasnifResponse<IEnumerable<TasnifProductDto>>> CheckProduct(string terminalId, string icps);
        Task<TasnifResponse> ValidateMarkProduct(ValidateMarkProductDto dto);
    }
}
