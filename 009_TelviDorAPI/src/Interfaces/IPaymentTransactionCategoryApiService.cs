/*
 * Declares reads and edits for payment transaction categories and their items. A category and an
 * item each have their own delete, and every edit reports success as a bool.
 */
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IPaymentTransactionCategoryApiService
    {
        Task<IEnumerable<PaymentTransactionCategoryItemDto>> GetAllCategoryItems();
        Task<IEnumerable<PaymentTransactionCategoryDto>> GetAllCategories();
        Task<IEnumerable<PaymentTransactionCategoryDto>> GetCashboxCategories();
        /// <summary>
        /// Pages by current page and page size. searchingString is null when omitted.
        /// </summary>
        Task<PaginationObject<PaymentTransactionCategoryDto>> Get(int currentPage, int pageSize, string searchingString = null);
        Task<bool> Delete(int id);
        Task<bool> DeleteItem(int id);
        Task<bool> Update(PaymentTransactionCategoryDto model);
        Task<bool> Create(PaymentTransactionCategoryDto model);
    }
}
