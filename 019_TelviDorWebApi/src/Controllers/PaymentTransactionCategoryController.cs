/*
 * Serves HTTP endpoints that read and edit payment transaction categories and their child items
 * through the injected EF Core context. Read endpoints project rows straight to DTOs without
 * change tracking and filter out rows flagged IsDeleted. Write endpoints load or create tracked
 * entities, change them and commit with one SaveChangesAsync per request. Deletes only set
 * IsDeleted, so removed rows stay in the table and drop out of the read queries. Main categories,
 * and items whose type is not Out, are refused deletion with a 400.
 */
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;
using System.Linq;
using System.Collections.Generic;
using TelviDor.Domain.Enumerations;

namespace TelviDor.WebApi.Controllers
{
    public class PaymentTransactionCategoryController : BaseController
    {
        /// <summary>
        /// Shared by every action. Update relies on it tracking the entities it loads, so that the
        /// final SaveChangesAsync persists their edited fields.
        /// </summary>
        private readonly TelviDorDbContext _dbContext;

        public PaymentTransactionCategoryController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        [HttpGet("cashbox")]
        public async Task<IEnumerable<PaymentTransactionCategoryDto>> GetCashboxTransactionCategories()
        {
            // Inside the projection, items are narrowed to non-deleted Out items flagged for the
            // cash box. A category can therefore come back with an empty item list at this stage.
            var categories = await _dbContext.PaymentTransactionCategories.AsNoTracking().Where(x=>!x.IsDeleted).Select(x=> new PaymentTransactionCategoryDto{Id = x.Id, Title = x.Title, TransactionCategoryDirection = x.Type, PaymentTransactionCategoryItems = x
                .PaymentTransactionCategoryItems.Where(x1=>!x1.IsDeleted).Where(f=> f.DisplayInTheCash && f.TransactionCategoryType == PaymentTransactionCategoryType.Out)
                .Select(f=> new PaymentTransactionCategoryItemDto
                {
                    Id = f.Id,
                    PaymentTransactionCategoryId = f.PaymentTransactionCategoryId,
                    Title = f.Title,
                    DisplayInCashbox = f.DisplayInTheCash,
                    PaymentTransactionCategoryType = f.TransactionCategoryType
                }).ToList() }).ToListAsync();

            // Runs in memory after ToListAsync and drops categories left with no cash-box items.
            // For example, a category whose only items are hidden from the cash box, or are not
            // Out, is omitted from the result.
            return categories.Where(x => x.PaymentTransactionCategoryItems.Any());
        }

        [HttpGet("all")]
        public async Task<IEnumerable<PaymentTransactionCategoryDto>> GetPaymentTransactionCategories()
        {
            // Returns every non-deleted category with all its non-deleted items. For each item,
            // IsMain is derived rather than read: it is true for any type other than Out, so an
            // Out item gets false.
            var  categories =  await _dbContext.PaymentTransactionCategories.AsNoTracking().Where(x=>!x.IsDeleted).Select(x=> new PaymentTransactionCategoryDto{Id = x.Id, Title = x.Title, IsMain = x.IsMain, TransactionCategoryDirection = x.Type, PaymentTransactionCategoryItems = x
                .PaymentTransactionCategoryItems.Where(x1=>!x1.IsDeleted).Select(f=> new PaymentTransactionCategoryItemDto
                {
                    Id = f.Id,
                    PaymentTransactionCategoryId = f.PaymentTransactionCategoryId,
                    Title = f.Title,
                    DisplayInCashbox = f.DisplayInTheCash,
                    PaymentTransactionCategoryType = f.TransactionCategoryType,
                    IsMain = f.TransactionCategoryType != PaymentTransactionCategoryType.Out,
                }).ToList() }).ToListAsync();

            return categories;
        }

        [HttpGet("all-items")]
        public async Task<IEnumerable<PaymentTransactionCategoryItemDto>> GetPaymentTransactionCategoryItems()
        {
            // Flat item list holding only the id, parent id and title. The DTO's other fields keep
            // their default values.
            return await _dbContext.PaymentTransactionCategoryItems.AsNoTracking().Where(x=>!x.IsDeleted).Select(x=> new PaymentTransactionCategoryItemDto
            {
                Id = x.Id, PaymentTransactionCategoryId = x.PaymentTransactionCategoryId, Title = x.Title
            }).ToListAsync();
        }

        [HttpGet]
        public async Task<PaginationObject<PaymentTransactionCategoryDto>> GetPaginationObject(int currentPage, int pageSize, string searchingString = null)
        {
            var categoriesQ = _dbContext.PaymentTransactionCategories.Where(t => !t.IsDeleted);

            // With a blank or null search string, no title filter is applied. Otherwise ILike
            // wraps the text in % for a case-insensitive substring match, so "rent" matches
            // "Office Rent".
            if (!string.IsNullOrWhiteSpace(searchingString))
                categoriesQ = categoriesQ.Where(x => EF.Functions.ILike(x.Title, $"%{searchingString}%"));

            var query = categoriesQ.Select(x=> new PaymentTransactionCategoryDto{Id = x.Id, Title = x.Title, IsMain = x.IsMain, TransactionCategoryDirection = x.Type, PaymentTransactionCategoryItems = x
                .PaymentTransactionCategoryItems.Where(x1=>!x1.IsDeleted).Select(p=> new PaymentTransactionCategoryItemDto
                {
                    Id = p.Id,
                    PaymentTransactionCategoryId = p.PaymentTransactionCategoryId,
                    Title = p.Title,
                    DisplayInCashbox = p.DisplayInTheCash,
                    IsMain = p.TransactionCategoryType != PaymentTransactionCategoryType.Out
                }).ToList() });

            // ItemsCount counts the filtered query before paging, so it is the total number of
            // matches and not the size of the page.
            var paginationObject = new PaginationObject<PaymentTransactionCategoryDto>
            {
                ItemsCount = await categoriesQ.CountAsync(),
                Items = await query.OrderBy(x=>x.Title).Skip((currentPage - 1) * pageSize).Take(pageSize).AsNoTracking().ToListAsync()
            };

            return paginationObject;
        }

        [HttpPost]
        public async Task<IActionResult> CreatePaymentTransactionCategory([FromBody]PaymentTransactionCategoryDto paymentTransactionCategoryDto)
        {
            // The category's Id and its items' Ids come from the DTO. Every item is created with
            // type Out, whatever the client sent.
            var paymentTransactionCategory = new PaymentTransactionCategory
            {
                Title = paymentTransactionCategoryDto.Title,
                Id = paymentTransactionCategoryDto.Id, 
                Type = paymentTransactionCategoryDto.TransactionCategoryDirection,
                PaymentTransactionCategoryItems = paymentTransactionCategoryDto.PaymentTransactionCategoryItems.Select(x => new PaymentTransactionCategoryItem
                {
                    Id = x.Id, 
                    Title = x.Title,
                    TransactionCategoryType = PaymentTransactionCategoryType.Out,
                    DisplayInTheCash = x.DisplayInCashbox
                }).ToList()
            };

            // Adding the root also adds its new item graph, so the category and its items are
            // inserted by one save.
            _dbContext.PaymentTransactionCategories.Add(paymentTransactionCategory);
            await _dbContext.SaveChangesAsync();

            return Ok(paymentTransactionCategory);
        }

        [HttpPut]
        public async Task<IActionResult> UpdatePaymentTransactionCategory([FromBody]PaymentTransactionCategoryDto paymentTransactionCategoryDto)
        {
            var existed = await _dbContext.PaymentTransactionCategories.FirstOrDefaultAsync(x=>x.Id == paymentTransactionCategoryDto.Id);

            existed.Title = paymentTransactionCategoryDto.Title;
            existed.Type = paymentTransactionCategoryDto.TransactionCategoryDirection;

            // Items with Id 0 are inserted under this category. Any other id is loaded and has its
            // title and cash-box flag overwritten. Existing items that are left out of the DTO
            // stay unchanged and are not deleted.
            foreach (var paymentTransactionCategoryItemDto in paymentTransactionCategoryDto.PaymentTransactionCategoryItems)
            {
                if (paymentTransactionCategoryItemDto.Id == 0)
                {
                    _dbContext.PaymentTransactionCategoryItems.Add(new PaymentTransactionCategoryItem
                    {
                        Title = paymentTransactionCategoryItemDto.Title,
                        PaymentTransactionCategoryId = existed.Id,
                        DisplayInTheCash = paymentTransactionCategoryItemDto.DisplayInCashbox
                    });
                    continue;
                }

                var item = await _dbContext.PaymentTransactionCategoryItems.FirstOrDefaultAsync(x => x.Id == paymentTransactionCategoryItemDto.Id);
                item.Title = paymentTransactionCategoryItemDto.Title;
                item.DisplayInTheCash = paymentTransactionCategoryItemDto.DisplayInCashbox;
            }

            // One save commits the category edits, the new items and the item edits together.
            await _dbContext.SaveChangesAsync();

            return Ok(existed);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeletePaymentTransactionCategory(int id)
        {
            var category = await _dbContext.PaymentTransactionCategories.FindAsync(id);
            // Main categories cannot be deleted and get a 400. Otherwise the row is only flagged,
            // so the read queries stop returning it.
            if(category.IsMain) return BadRequest();
            category.IsDeleted = true;
            await _dbContext.SaveChangesAsync();
            return NoContent();
        }
        
        [HttpDelete("item/{id}")]
        public async Task<IActionResult> DeletePaymentTransactionCategoryItem(int id)
        {
            var category = await _dbContext.PaymentTransactionCategoryItems.FindAsync(id);
            // Only Out items may be deleted. Items of any other type are rejected with a 400.
            if(category.TransactionCategoryType != PaymentTransactionCategoryType.Out) return BadRequest();
            category.IsDeleted = true;
            await _dbContext.SaveChangesAsync();
            return NoContent();
        }
    }
}
