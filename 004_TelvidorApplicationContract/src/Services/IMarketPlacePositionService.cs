/*
 * Declares marketplace menu management over groups, categories, products, modifier groups and
 * modifiers. Reads come in two forms: all items, or only those of one marketPlaceId. Writes take a
 * DTO, and deletes take an int id. An id can be exported to an MPExport and such data imported
 * back. Import and Duplicate report their outcome through Result.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telvidor.Application.Contract.Services
{
    public interface IMarketPlacePositionService
    {
        Task<IEnumerable<MPGroupDto>> GetAllGroups();
        Task<IEnumerable<MPCategoryDto>> GetAllCategories();
        Task<IEnumerable<MPCategoryDto>> GetCategories(int marketPlaceId);
        Task<IEnumerable<MPProductDto>> GetAllProducts();
        Task<IEnumerable<MPProductDto>> GetProducts(int marketPlaceId);
        Task<IEnumerable<MPProductModifierGroupDto>> GetAllModifierGroups();
        Task<IEnumerable<MPProductModifierGroupDto>> GetModifierGroups(int marketPlaceId);
        Task<MPGroupMenu> GetGroupDetail(int id);
        /// <summary>
        /// CreateCategory, CreateModifier, CreateProduct and CreateModifierGroup return a DTO,
        /// while CreateGroup returns nothing.
        /// </summary>
        Task<MPCategoryDto> CreateCategory(MPCategoryDto mPCategoryDto);
        Task CreateGroup(MPGroupDto mPGroupDto);
        Task<MPProductModifierDto> CreateModifier(MPProductModifierDto mPProductModifierDto);
        Task<MPProductDto> CreateProduct(MPProductDto mPProductDto);
        Task DeleteCategory(int id);
        Task DeleteGroup(int id);
        Task DeleteProduct(int id);
        Task UpdateCategory(MPCategoryDto mPCategoryDto);
        Task UpdateGroup(MPGroupDto mPGroupDto);
        Task UpdateProduct(MPProductDto mPProductDto);
        Task<MPProductModifierGroupDto> CreateModifierGroup(MPProductModifierGroupDto mPProductModifierGroupDto);
        Task UpdateModifierGroup(MPProductModifierGroupDto mPProductModifierGroupDto);
        Task DeleteModifierGroup(int id);
        /// <summary>
        /// Unlike UpdateCategory, UpdateGroup, UpdateProduct and UpdateModifierGroup, this returns
        /// a DTO.
        /// </summary>
        Task<MPProductModifierDto> UpdateModifier(MPProductModifierDto mPProductModifierDto);
        Task DeleteModifier(int id);
        Task<IEnumerable<GetProductDto>> GetModifierRelatedProducts();
        Task<IEnumerable<MPProductDto>> GetModifierProductWithEmptyGroup(int marketPlaceId, int exceptMeId);
        Task<MPExport> GenerateExportJson(int id);
        Task<Result> ImportExporetedData(MPExport mPExport);
        Task<Result> Duplicate(int id);
    }
}
