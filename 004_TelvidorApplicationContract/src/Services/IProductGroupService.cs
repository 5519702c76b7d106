/*
 * Declares product group menu management: create, update, duplicate, initialize and delete groups;
 * read a group's menu and categories; and update items, category groups and category prices.
 * Create and Update return nothing, while most other writes return Result.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using Telvidor.Application.Contract.Models;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IProductGroupService
    {
        Task Create(RequestProductGroupDto requestProductGroupDto);
        /// <summary>
        /// Returns the handled DTO directly, whereas UpdateProductGroupItem wraps the same type in
        /// a Result.
        /// </summary>
        Task<ProductGroupItemHandledDto> HandleProductGroupItem(int id, ProductGroupMenuDto productGroupMenuDto);
        Task<Result> SetProductCategoryIdAsOriginalInProductGroup(int productGroupId);
        Task Update(RequestProductGroupDto requestProductGroupDto);
        Task<ProductGroupMenuDto> GetGroupMenuDto(int id);
        Task<IEnumerable<ProductCategoryGroupItemDto>> GetProductGroupCategories(int id);
        Task<IEnumerable<ProductGroupInOrderDto>> GetProductGroupsUsedInOrders();
        Task<Result> Duplicate(int productGroupId);
        Task<Result<ProductGroupMenuDto>> Initialize(int productGroupId);
        Task<Result> UpdateProductCategoryGroup(ProductCategoryGroupItemDto productCategoryGroupItemDto);
        Task<Result<ProductGroupItemHandledDto>> UpdateProductGroupItem(ProductGroupItemDto productGroupItemDto);
        Task<Result> UpdateProductGroupCategoryPrice(UpdateProductGroupCategoryPriceDto updateProductGroupCategoryPriceDto);
        Task<Result> DeleteProductGroup(int productGroupId);
    }
}
