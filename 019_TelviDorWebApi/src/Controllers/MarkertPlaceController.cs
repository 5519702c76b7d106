/*
 * Exposes HTTP endpoints over IMarketPlacePositionService for groups, categories, products,
 * modifier groups and modifiers, plus export and import, and hands synchronization to
 * IMPSynchronizationService. Each action awaits one service call and returns its outcome, with no
 * checks or mapping here. Read endpoints return the service collections directly, and creates
 * return the service result. Updates and deletes answer with Result.Success once the call
 * completes without an exception.
 */
using Telvidor.Application.Contract.Services;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.WebApi.Services;
using Microsoft.AspNetCore.Mvc;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers;

[Route("api/v1/[controller]")]
[ApiController]
public class MarkertPlaceController : BaseController
{
    private readonly IMarketPlacePositionService _marketPlacePositionService;
    private readonly IMPSynchronizationService _mPSynchronizationService;

    /// <summary>
    /// Both services arrive through the constructor and are kept for use by every action.
    /// </summary>
    public MarkertPlaceController(IMarketPlacePositionService marketPlacePositionService, IMPSynchronizationService mPSynchronizationService)
    {
        _marketPlacePositionService = marketPlacePositionService;
        _mPSynchronizationService = mPSynchronizationService;
    }

    /// <summary>
    /// marketplaceId and exceptMeId have no route placeholders, so [ApiController] binds them from
    /// the query string; the filtering they drive happens in the service.
    /// </summary>
    [HttpGet("product/empty-group")]
    public async Task<IEnumerable<MPProductDto>> GetModifierProductWithEmptyGroup(int marketplaceId, int exceptMeId)
    {
        var products = await _marketPlacePositionService.GetModifierProductWithEmptyGroup(marketplaceId, exceptMeId);
        return products;
    }

    #region Group
    /// <summary>
    /// The /all reads take no arguments and return whatever the service lists, while the matching
    /// overloads narrow the list by marketplaceId.
    /// </summary>
    [HttpGet("group/all")]
    public async Task<IEnumerable<MPGroupDto>> GetAllGroups()
    {
        var result = await _marketPlacePositionService.GetAllGroups();
        return result;
    }
    #endregion
    #region Category
    [HttpGet("category/all")]
    public async Task<IEnumerable<MPCategoryDto>> GetAllCategories()
    {
        var result = await _marketPlacePositionService.GetAllCategories();
        return result;
    }
    /// <summary>
    /// This method shares its name with the one above; the two are told apart by route, "category"
    /// versus "category/all", and by the query parameter.
    /// </summary>
    [HttpGet("category")]
    public async Task<IEnumerable<MPCategoryDto>> GetAllCategories(int marketplaceId)
    {
        var result = await _marketPlacePositionService.GetCategories(marketplaceId);
        return result;
    }
    #endregion
    #region Product
    [HttpGet("product/all")]
    public async Task<IEnumerable<MPProductDto>> GetAllProducts()
    {
        var result = await _marketPlacePositionService.GetAllProducts();
        return result;
    }

    [HttpGet("product")]
    public async Task<IEnumerable<MPProductDto>> GetAllProducts(int marketplaceId)
    {
        var result = await _marketPlacePositionService.GetProducts(marketplaceId);
        return result;
    }

    #endregion
    #region Modifier
    [HttpGet("modifier-group/all")]
    public async Task<IEnumerable<MPProductModifierGroupDto>> GetAllModifierGroups()
    {
        var result = await _marketPlacePositionService.GetAllModifierGroups();
        return result;
    }

    [HttpGet("modifier-group")]
    public async Task<IEnumerable<MPProductModifierGroupDto>> GetAllModifierGroups(int marketplaceId)
    {
        var result = await _marketPlacePositionService.GetModifierGroups(marketplaceId);
        return result;
    }

    /// <summary>
    /// Returns GetProductDto items rather than MPProductDto, as supplied by the service's
    /// related-products query.
    /// </summary>
    [HttpGet("modifier/related-products")]
    public async Task<IEnumerable<GetProductDto>> GetRelatedModiferProducts()
    {
        var result = await _marketPlacePositionService.GetModifierRelatedProducts();
        return result;
    }

    #endregion

    /// <summary>
    /// The route id goes straight to the service, which builds the MPGroupMenu returned here.
    /// </summary>
    [HttpGet("{id}/group/detail")]
    public async Task<MPGroupMenu> GetGroupDetail(int id)
    {
        var result = await _marketPlacePositionService.GetGroupDetail(id);
        return result;
    }
    #region Group Action
    /// <summary>
    /// The complex parameter is bound from the request body under [ApiController], and the endpoint
    /// returns Result.Success without any value from the service.
    /// </summary>
    [HttpPost("group")]
    public async Task<IActionResult> CreateGroup(MPGroupDto mPGroupDto)
    {
        await _marketPlacePositionService.CreateGroup(mPGroupDto);
        return Ok(Result.Success);
    }
    /// <summary>
    /// The {id} route segment is not bound to any parameter, so the service works only from the
    /// body DTO. The same holds for every PUT in this controller.
    /// </summary>
    [HttpPut("{id}/group")]
    public async Task<IActionResult> UpdateGroup(MPGroupDto mPGroupDto)
    {
        await _marketPlacePositionService.UpdateGroup(mPGroupDto);
        return Ok(Result.Success);
    }
    [HttpDelete("{id}/group")]
    public async Task<IActionResult> DeleteGroup(int id)
    {
        await _marketPlacePositionService.DeleteGroup(id);
        return Ok(Result.Success);
    }
    #endregion
    #region Category Action
    [HttpPost("category")]
    public async Task<IActionResult> CreateCategory(MPCategoryDto mPCategoryDto)
    {
        // Unlike group creation, the service result is returned to the caller as it is.
        var result = await _marketPlacePositionService.CreateCategory(mPCategoryDto);
        return Ok(result);
    }
    [HttpPut("{id}/category")]
    public async Task<IActionResult> UpdateCategory(MPCategoryDto mPCategoryDto)
    {
        await _marketPlacePositionService.UpdateCategory(mPCategoryDto);
        return Ok(Result.Success);
    }
    [HttpDelete("{id}/category")]
    public async Task<IActionResult> DeleteCategory(int id)
    {
        await _marketPlacePositionService.DeleteCategory(id);
        return Ok(Result.Success);
    }
    #endregion
    #region Product Action
    [HttpPost("product")]
    public async Task<IActionResult> CreateProduct(MPProductDto mPProductDto)
    {
        var result = await _marketPlacePositionService.CreateProduct(mPProductDto);
        return Ok(result);
    }
    /// <summary>
    /// Updates a product. It overloads the UpdateCategory name by DTO type, and the route decides
    /// which of the two runs.
    /// </summary>
    [HttpPut("{id}/product")]
    public async Task<IActionResult> UpdateCategory(MPProductDto mPProductDto)
    {
        await _marketPlacePositionService.UpdateProduct(mPProductDto);
        return Ok(Result.Success);
    }
    [HttpDelete("{id}/product")]
    public async Task<IActionResult> DeleteProduct(int id)
    {
        await _marketPlacePositionService.DeleteProduct(id);
        return Ok(Result.Success);
    }
    #endregion
    #region Modifier Action
    [HttpPost("modifier-group")]
    public async Task<IActionResult> CreateModifierGroup(MPProductModifierGroupDto mPProductModifierGroupDto)
    {
        var result = await _marketPlacePositionService.CreateModifierGroup(mPProductModifierGroupDto);
        return Ok(result);
    }

    [HttpPut("{id}/modifier-group")]
    public async Task<IActionResult> UpdateModifierGroup(MPProductModifierGroupDto mPProductModifierGroupDto)
    {
        await _marketPlacePositionService.UpdateModifierGroup(mPProductModifierGroupDto);
        return Ok(Result.Success);
    }

    [HttpDelete("{id}/modifier-group")]
    public async Task<IActionResult> DeleteModifierGroup(int id)
    {
        await _marketPlacePositionService.DeleteModifierGroup(id);
        return Ok(Result.Success);
    }

    /// <summary>
    /// Modifiers are created at "modifier" with no group id in the route, so any link to a group
    /// travels in the DTO.
    /// </summary>
    [HttpPost("modifier")]
    public async Task<IActionResult> CreateModifier(MPProductModifierDto mPProductModifierDto)
    {
        var result = await _marketPlacePositionService.CreateModifier(mPProductModifierDto);
        return Ok(result);
    }

    /// <summary>
    /// The route does not say what kind of record the id names; the service decides what gets
    /// duplicated.
    /// </summary>
    [HttpPost("{id}/duplicate")]
    public async Task<IActionResult> Duplicate(int id)
    {
        await _marketPlacePositionService.Duplicate(id);
        return Ok(Result.Success);
    }

    [HttpPut("{id}/modifier")]
    public async Task<IActionResult> UpdateModifier(MPProductModifierDto mPProductModifierDto)
    {
        await _marketPlacePositionService.UpdateModifier(mPProductModifierDto);
        return Ok(Result.Success);
    }

    [HttpDelete("{id}/modifier")]
    public async Task<IActionResult> DeleteModifier(int id)
    {
        await _marketPlacePositionService.DeleteModifier(id);
        return Ok(Result.Success);
    }

    #endregion

    /// <summary>
    /// Runs synchronization through the second service for the given id and answers only after it
    /// completes.
    /// </summary>
    [HttpPost("{id}/sync")]
    public async Task<IActionResult> SyncData(int id)
    {
        await _mPSynchronizationService.SyncMP(id);
        return Ok(Result.Success);
    }

    [HttpGet("{id}/export")]
    public async Task<IActionResult> Export(int id)
    {
        // The export is returned inside Ok exactly as the service produces it.
        var result = await _marketPlacePositionService.GenerateExportJson(id);
        return Ok(result);
    }

    [HttpPost("import")]
    public async Task<IActionResult> Import(MPExport mPExport)
    {
        // This is the only action that inspects a result: a failed import comes back as 400 with
        // the same result body, and a successful one as 200.
        var result = await _marketPlacePositionService.ImportExporetedData(mPExport);
        return result.IsSuccess ? Ok(result) : BadRequest(result);
    }

}
