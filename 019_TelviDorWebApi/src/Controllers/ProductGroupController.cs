/*
 * Exposes HTTP endpoints for product groups. Most endpoints pass route and body values to
 * IProductGroupService and turn the result's IsSuccess into a 200 or 400 response. The group list
 * is read straight from the database context. The two item-editing endpoints broadcast
 * "KioskMenuChanged" through the KioskHub SignalR context. They do this only after the service
 * call returns and only when the result reports both a change and an effect on the kiosk menu.
 * Clients are therefore notified once per relevant edit.
 */
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.WebApi.Hubs;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Logging;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace TelviDor.WebApi.Controllers
{
    public class ProductGroupController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;
        private readonly IProductGroupService _productGroupService;
        private readonly IHubContext<KioskHub> _hubContext;
        private readonly ILogger<ProductGroupController> _logger;

        public ProductGroupController(
            TelviDorDbContext dbContext,
            IProductGroupService productGroupService,
            IHubContext<KioskHub> hubContext,
            ILogger<ProductGroupController> logger)
        {
            _dbContext = dbContext;
            _productGroupService = productGroupService;
            _hubContext = hubContext;
            _logger = logger;
        }

        [HttpPost]
        public async Task<IActionResult> Create(RequestProductGroupDto requestProductGroupDto)
        {
            await _productGroupService.Create(requestProductGroupDto);
            return Ok();
        }
        [HttpPut("{id}")]
        public async Task<IActionResult> Update(int id, RequestProductGroupDto requestProductGroupDto)
        {
            await _productGroupService.Update(requestProductGroupDto);
            return Ok();
        }

        /// <summary>
        /// Первоначальная установка товаров для группы товаров
        /// </summary>
        [HttpPost("{productGroupId}/initialize")]
        public async Task<IActionResult> InitializeProductGroup(int productGroupId)
        {
            var result = await _productGroupService.Initialize(productGroupId);

            // Both branches send the same result object as the body, so callers get the error
            // details with a 400 and the payload with a 200.
            return !result.IsSuccess ? BadRequest(result) : Ok(result);
        }
        [HttpGet("{productGroupId}/categories")]
        public Task<IEnumerable<ProductCategoryGroupItemDto>> GetCategoryGroupItemDtos(int productGroupId)
        {
            return _productGroupService.GetProductGroupCategories(productGroupId);
        }

        [HttpGet("orders")]
        public Task<IEnumerable<ProductGroupInOrderDto>> GetProductGroupsForOrders()
        {
            return _productGroupService.GetProductGroupsUsedInOrders();
        }

        [HttpGet]
        public Task<List<ProductGroup>> GetProductGroups()
        {
            // Groups flagged IsDeleted are left out. The entities are returned as stored, without
            // mapping to a DTO, so every mapped property of ProductGroup goes out in the response.
            return _dbContext
                .ProductGroups
                .Where(t => !t.IsDeleted)
                .ToListAsync();
        }
        /// <summary>
        /// Обновление компонентов для группы товаров
        /// обновление, удаление, включение, отключение товаров
        /// </summary>
        [HttpPost("{id}")]
        public async Task<IActionResult> UpdateItems([FromRoute] int id,
            [FromBody] ProductGroupMenuDto productGroupMenuDto)
        {
            var result = await _productGroupService.HandleProductGroupItem(id, productGroupMenuDto);
            
            // A broadcast needs both flags. An edit that changed nothing, or changed items that
            // are not on the kiosk menu, sends no message.
            if (result.IsChanged && result.KioskMenu)
            {
                // Clients.All reaches every connection to KioskHub. The message carries no
                // arguments, so it only signals that the menu changed, not what changed.
                await _hubContext.Clients.All.SendAsync("KioskMenuChanged");
            }
            
            // The response is 200 with no body whatever the service result held, because only
            // IsChanged and KioskMenu are read here.
            return Ok();
        }

        [HttpPut("{id}/category/{categoryId}/update-price")]
        public async Task<IActionResult> UpdateProductGroupCategoryPrice([FromRoute] int id,
            [FromRoute] int categoryId, [FromBody] UpdateProductGroupCategoryPriceDto updateProductGroupCategoryPriceDto)
        {
            // The route values overwrite any ids sent in the body, so the URL alone picks the
            // target. For example, PUT .../5/category/9/update-price prices category 9 of group 5
            // even if the body says otherwise.
            updateProductGroupCategoryPriceDto.ProductGroupCategoryId = categoryId;
            updateProductGroupCategoryPriceDto.ProductGroupId = id;

            var result = await _productGroupService.UpdateProductGroupCategoryPrice(updateProductGroupCategoryPriceDto);
            return !result.IsSuccess ? BadRequest(result) : Ok(result);
        }

        [HttpGet("{id}")]
        public Task<ProductGroupMenuDto> GetProductGroup([FromRoute] int id)
        {
            return _productGroupService.GetGroupMenuDto(id);
        }
        [HttpPut("{id}/categorize")]
        public async Task<IActionResult> SetProductCategoryIdAsOriginalInProductGroup(int id)
        {
            var result = await _productGroupService.SetProductCategoryIdAsOriginalInProductGroup(id);
            return !result.IsSuccess ? BadRequest(result) : Ok(result);
        }

        [HttpPost("{id}/duplicate")]
        public async Task<IActionResult> DuplicateProductGroup(int id)
        {
            var result = await _productGroupService.Duplicate(id);
            return !result.IsSuccess ? BadRequest(result) : Ok(result);
        }

        [HttpPut("{productGroupId}/category")]
        public async Task<IActionResult> UpdateProductCategoryGroup(int productGroupId, ProductCategoryGroupItemDto productCategoryGroupItemDto)
        {
            var result = await _productGroupService.UpdateProductCategoryGroup(productCategoryGroupItemDto);

            return !result.IsSuccess ? BadRequest(result) : Ok(result);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteProductGroup(int id)
        {
            var result = await _productGroupService.DeleteProductGroup(id);

            return !result.IsSuccess ? BadRequest(result) : Ok(result);
        }

        [HttpPut("{productGroupId}/product")]
        public async Task<IActionResult> UpdateProductGroupItem(int productGroupId, ProductGroupItemDto productGroupItemDto)
        {
            var result = await _productGroupService.UpdateProductGroupItem(productGroupItemDto);

            // Success is checked before Value is read, so Value is only read on a successful
            // result.
            if (!result.IsSuccess)
            {
                return BadRequest(result);
            }

            // This uses the same rule as UpdateItems: the notification goes out only when the
            // saved item changed and belongs to the kiosk menu.
            if (result.Value.IsChanged && result.Value.KioskMenu)
            {
                await _hubContext.Clients.All.SendAsync("KioskMenuChanged");
            }

            return Ok(result);
        }
    }
}
