/*
 * Declares product catalogue operations on top of the get and delete members inherited from
 * IGetAndDeleteApiService<Product>. Reads return either Product entities or DTOs. Create and
 * update return Result. Bulk calls cover import, status updates and label updates, and the label
 * update has a matching status read.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IProductApiService :
        IGetAndDeleteApiService<Product>
    {
        Task<Result> UpdateProduct(ProductDto productDTO);
        Task<Result> CreateProduct(ProductDto productDTO);
        Task<IEnumerable<Product>> GetAllProducts();
        Task<GetProductDto> GetProductDto(int id);
        /// <summary>
        /// The same product as GetProductDto, read as the entity.
        /// </summary>
        Task<Product> GetProduct(int id);
        /// <summary>
        /// categoryId defaults to 0, searchingString to null and labelFilter to 0. inSaleSearch has
        /// no default and must always be passed.
        /// </summary>
        Task<PaginationObject<ProductViewDto>> GetProducts(int currentPage,int pageSize,int inSaleSearch ,int categoryId = 0, string searchingString = null,int labelFilter=0);
        Task<Result> CreateRecipeProduct(CreateRecipeProduct createRecipeProduct);
        /// <summary>
        /// Takes categories rather than a flat product list, and returns an int inside Result.
        /// </summary>
        Task<Result<int>> ImportProducts(IEnumerable<CategoryImport> categories);
        Task<List<GetProductDto>> GetIsCatchWeightProducts();
        Task<IEnumerable<ProductStatusDto>> GetProductsWithStatus();
        Task<Result> UpdateProductsStatus(IEnumerable<UpdateProductStatusDto> updateProductStatusDtos);
        Task<IEnumerable<GetProductDto>> GetProductsHavingRecipes();
        Task<Result> UpdateProductLabels();
        Task<LabelUpdateStatusDto> GetLabelUpdateStatus();
        Task<IEnumerable<ProductKDSDto>> GetKDSProducts();
        Task<IEnumerable<ComboProductWithItemsDto>> GetComboProductsWithItems();
    }
}
