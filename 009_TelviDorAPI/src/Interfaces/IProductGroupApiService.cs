/*
 * Declares operations on product groups: listing groups, reading a group's menu and category
 * items, and editing its items, categories and prices. It also covers creating, updating,
 * initializing and deleting groups. Most calls are keyed by productGroupId. Some report success as
 * a bool and others as Result.
 */
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Domain.Services;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IProductGroupApiService
    {
        Task<List<ProductGroup>> GetProductGroups();
        /// <summary>
        /// The group id is passed separately from the menu DTO.
        /// </summary>
        Task<bool> UpdateProductGroupItems(int productGroupId,ProductGroupMenuDto productGroupMenuDto);

        Task<ProductGroupMenuDto> GetProductGroup(int productGroupId);
        Task<IEnumerable<ProductCategoryGroupItemDto>> GetProductCategoryGroupItems(int productGroupId);
        Task<bool> CategorizeProductGroup(int productGroupId);
        Task<bool> Create(RequestProductGroupDto requestProductGroupDto);
        Task<bool> Update(RequestProductGroupDto requestProductGroupDto);
        Task<IEnumerable<ProductGroupInOrderDto>> GetProductGroupInOrderDtos();
        /// <summary>
        /// Returns the same ProductGroupMenuDto type that GetProductGroup returns, wrapped in
        /// Result.
        /// </summary>
        Task<Result<ProductGroupMenuDto>> Initialize(int productGroupId);
        Task<Result> UpdateProductGroupItem(int productGroupId, ProductGroupItemDto productGroupItemDto);
        Task<Result> UpdateProductCategoryGroup(int productGroupId, ProductCategoryGroupItemDto productCategoryGroupItemDto);
        Task<Result> UpdateProductGroupCategoryPrice(UpdateProductGroupCategoryPriceDto updateProductGroupCategoryPriceDto);
        Task<Result> DeleteProductGroup(int productGroupId);
    }
}
