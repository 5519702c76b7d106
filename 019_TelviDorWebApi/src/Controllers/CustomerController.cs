/*
 * Serves customer records straight from the database context: paged and free-text listing,
 * creation, update, soft deletion, and lookups by order or phone number. Deleted customers stay in
 * the table with IsDeleted set. Every read filters them out except the order-based lookup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Entities.DTO;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.EntityFrameworkCore;

namespace TelviDor.WebApi.Controllers
{
    public class CustomerController : BaseController
    {
        private readonly TelviDorDbContext _dbContext;

        public CustomerController(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }

        [HttpGet]
        public async Task<PaginationObject<Customer>> GetCustomers(int currentPage, int pageSize, string searchingString = null)
        {
            // Soft-deleted rows are excluded before any other filter or the count, so ItemsCount
            // covers only live customers.
            var customers = _dbContext.Customers.Where(c => c.IsDeleted == false);

            if (!string.IsNullOrWhiteSpace(searchingString))
            {
                // ILike is PostgreSQL's case-insensitive LIKE; wrapping the text in % matches it
                // anywhere inside FIO.
                customers = customers.Where(x => EF.Functions.ILike(x.FIO, $"%{searchingString}%"));
            }

            customers = customers.Include(x => x.CustomerAddresses);

            var result = new PaginationObject<Customer>();

            // The count runs on the filtered query before paging, so it gives the total across all
            // pages, not the size of this page.
            result.ItemsCount = await customers.CountAsync();

            // Pages are 1-based: currentPage 3 with pageSize 20 skips 40 rows and takes the next
            // 20.
            result.Items = await customers.Skip((currentPage - 1) * pageSize).Take(pageSize).AsNoTracking().ToListAsync();

            return result;
        }
        
        [HttpPost]
        public async Task<IActionResult> CreateCustomer([FromBody] Customer customer)
        {
            _dbContext.Add(customer);

            await _dbContext.SaveChangesAsync();

            return Ok(customer);
        }
        
        [HttpPut]
        public async Task<IActionResult> UpdateCustomer([FromBody] Customer customer)
        {
            // The customer from the request body is attached and marked modified, so all of its
            // columns are written from what the client sent.
            _dbContext.Update(customer);

            await _dbContext.SaveChangesAsync();

            return Ok(customer);
        }

        [HttpDelete("{id}")]
        public async Task<IActionResult> DeleteCustomer(int id)
        {
            var c = await _dbContext.Customers.FindAsync(id);

            // Soft delete: only the flag changes, and the row and its addresses remain in the
            // database.
            c.IsDeleted = true;

            // Marking the property explicitly makes the generated UPDATE include IsDeleted.
            _dbContext.Entry(c).Property(f => f.IsDeleted).IsModified = true;

            await _dbContext.SaveChangesAsync();

            return Ok();
        }

        [HttpGet("customer-info/{orderId:int}")]
        public async Task<CustomerDTO> GetCustomerInfo(int orderId)
        {
            // Projects the order's customer together with the address chosen for that order, and
            // returns null when no order has this id.
            var res = await _dbContext.Orders.Where(x => x.Id == orderId).Select(x => new CustomerDTO { Customer = x.Customer, CustomerAddress = x.CustomerAddress}).FirstOrDefaultAsync();

            return res;
        }
        
        [HttpGet("customer-full-info/{phoneNumber}")]
        public async Task<IActionResult> GetFullCustomerInfo(string phoneNumber)
        {
            // The route segment arrives without the leading +, so it is restored before the exact
            // comparison with the stored PhoneNumber.
            phoneNumber = "+" + phoneNumber;

            var customer = await _dbContext.Customers
                .Where(x => !x.IsDeleted)
                .Include(x => x.CustomerAddresses)
                .FirstOrDefaultAsync(x => x.PhoneNumber == phoneNumber);

            return Ok(customer);
        }

        [HttpGet("search")]
        public async Task<IEnumerable<Customer>> SearchCustomers(string query, int limit)
        {
            // Matches the query anywhere in name or phone, case-insensitively, sorted by FIO and
            // capped at limit rows.
            return await _dbContext.Customers
                .Where(x => !x.IsDeleted)
                .Where(x => EF.Functions.ILike(x.FIO, $"%{query}%") || EF.Functions.ILike(x.PhoneNumber, $"%{query}%"))
                .Include(x => x.CustomerAddresses)
                .OrderBy(x => x.FIO)
                .Take(limit)
                .AsNoTracking()
                .ToListAsync();
        }

        [HttpGet("check-phone/{phoneNumber}")]
        public Task<bool> CheckPhoneExists(string phoneNumber)
        {
            // Unlike GetFullCustomerInfo, no + is prepended here, so the number must be passed
            // exactly as stored.
            return _dbContext.Customers.AnyAsync(x => !x.IsDeleted && x.PhoneNumber == phoneNumber);
        }
    }
}
