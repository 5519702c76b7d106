/*
 * Declares marketplace menu management for groups, categories, products, modifier groups and
 * modifiers. Reads scoped to one marketplace take a marketplaceId. Creates for categories,
 * products, modifier groups and modifiers return the created DTO. Group creation, every update and
 * every delete return a Result. SynchronizeMP and DuplicateMP each act on a single id.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using System.Threading.Tasks;

namespace TelviDor.API.Interfaces
{
    public interface IMarketPlaceApiService
    {
        Task<System.Collections.Generic.IEnumerable<MPGroupDto>> GetMarketPlaceGroups();

        Task<System.Collections.Generic.IEnumerable<MPCategoryDto>> GetMarketPlaceCategories(int marketplaceId);

        Task<System.Collections.Generic.IEnumerable<MPProductDto>> GetMarketPlaceProducts(int marketplaceId);

        Task<System.Collections.Generic.IEnumerable<MPProductModifierGroupDto>> GetMarketPlaceModifierGroups(int marketplaceId);

        /// <summary>
        /// Takes no marketplace id and returns GetProductDto items, not MPProductDto.
        /// </summary>
        Task<System.Collections.Generic.IEnumerable<GetProductDto>> GetModifierRelatedProducts();

        /// <summary>
        /// Callers must supply both a marketplaceId and an exceptMeId.
        /// </summary>
        Task<System.Collections.Generic.IEnumerable<MPProductDto>> GetModifierProductWithEmptyGroup(int marketplaceId, int exceptMeId);

        Task<Result> CreateMakertPlaceGroup(MPGroupDto mPGroupDto);

        Task<Result> UpdateMakertPlaceGroup(MPGroupDto mPGroupDto);

        Task<Result> DeleteMakertPlaceGroup(int id);

        /// <summary>
        /// The detail of one group comes back as an MPGroupMenu rather than an MPGroupDto.
        /// </summary>
        Task<MPGroupMenu> GetMarkertPlaceGroupDetail(int id);

        /// <summary>
        /// Returns the DTO rather than a Result, so the return type carries no failure detail; the
        /// product, modifier group and modifier creates work the same way.
        /// </summary>
        Task<MPCategoryDto> CreateMarketPlaceCategory(MPCategoryDto mPCategoryDto);

        Task<Result> UpdateMarketPlaceCategory(MPCategoryDto mPCategoryDto);

        Task<Result> DeleteMarketPlaceCategory(int id);

        Task<MPProductDto> CreateMarketPlaceProduct(MPProductDto mPProductDto);

        Task<Result> UpdateMarketPlaceProduct(MPProductDto mPProductDto);

        Task<Result> DeleteMarketPlaceProduct(int id);

        Task<MPProductModifierGroupDto> CreateMarketPlaceModifierGroup(MPProductModifierGroupDto mPProductModifierGroupDto);

        Task<Result> UpdateMarketPlaceModifierGroup(MPProductModifierGroupDto mPProductModifierGroupDto);

        Task<Result> DeleteMarketPlaceModifierGroup(int id);

        Task<MPProductModifierDto> CreateMarketPlaceModifier(MPProductModifierDto mPProductModifierDto);

        Task<Result> UpdateMarkerPlaceModifier(MPProductModifierDto mPProductModifierDto);

        Task<Result> DeleteMarkerPlaceModifier(int id);

        Task<Result> SynchronizeMP(int id);

        Task<Result> DuplicateMP(int id);

    }
}
