/*
 * Resolves an order's customer and delivery address from its phone number. It finds or creates the
 * customer, then finds or creates that customer's address by exact text and refreshes its delivery
 * details. It returns the ids together with the order's contact fields. A null DTO or blank phone
 * number returns the default result with no lookup. New rows are saved at once so their generated
 * Ids feed the next step.
 */
using System;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services;

public class CustomerHandleService : ICustomerHandleService
{
    private readonly TelviDorDbContext _dbContext;

    public CustomerHandleService(TelviDorDbContext dbContext)
    {
        _dbContext = dbContext;
    }

    public async Task<CustomerAndAddress> HandleCustomer(CustomerOrderDto customerOrderDto)
    {
        var result = CustomerAndAddress.Default;
        if (customerOrderDto is null)
        {
            return result;
        }

        if (!string.IsNullOrWhiteSpace(customerOrderDto.CustomerPhoneNumber))
        {
            // The customer comes first because the address lookup and any new address need the
            // customer Id.
            var customer = await GetOrCreateCustomer(customerOrderDto.CustomerPhoneNumber, customerOrderDto.CustomerName);

            var address = await GetOrCreateCustomerAddress(customerOrderDto.CustomerAddress, customer.Id, customerOrderDto.DeliveryPrice, customerOrderDto.FloorNumber, customerOrderDto.FlatNumber, customerOrderDto.Entrance, customerOrderDto.Latitude, customerOrderDto.Longitude);

            // Stays null when the order has no address text.
            result.CustomerAddressId = address?.Id;
            result.CustomerId = customer.Id;
            result.Address = customerOrderDto.CustomerAddress;
            result.PhoneNumber = customerOrderDto.CustomerPhoneNumber;
            result.CustomerName = customerOrderDto.CustomerName;
        }

        return result;
    }

    private async Task<Customer> GetOrCreateCustomer(string customerPhoneNumber, string customerName)
    {
        // Loaded untracked and matched on the exact phone string.
        var existedCustomer = await _dbContext.Customers
            .AsNoTracking()
            .FirstOrDefaultAsync(x => x.PhoneNumber == customerPhoneNumber);

        if (existedCustomer is null)
        {
            existedCustomer = new Customer
            {
                Created = DateTime.Now,
                FIO = customerName,
                PhoneNumber = customerPhoneNumber
            };
            // Saving here assigns the Id used for the address.
            _dbContext.Customers.Add(existedCustomer);
            await _dbContext.SaveChangesAsync();
        }
        else
        if (!string.IsNullOrWhiteSpace(customerName) && customerName != existedCustomer.FIO)
        {
            existedCustomer.FIO = customerName;
            // Entry attaches the untracked customer with just FIO marked modified. Nothing is
            // saved here, so the change is written by the next SaveChangesAsync on this context,
            // which in this class runs only when the order has a non-blank address.
            _dbContext.Entry(existedCustomer).Property(x => x.FIO).IsModified = true;
        }

        return existedCustomer;
    }

    private async Task<CustomerAddress> GetOrCreateCustomerAddress(string customerAddress, int customerId, decimal deliveryPrice, string floorNumber, string flatNumber, string entrance,
        string lat, string lon)
    {
        if (!string.IsNullOrWhiteSpace(customerAddress))
        {
            var existedCustomerAddress = await _dbContext.CustomerAddresses
                .FirstOrDefaultAsync(x => x.Address == customerAddress && x.CustomerId == customerId);

            if (existedCustomerAddress is null)
            {
                existedCustomerAddress = new CustomerAddress
                {
                    Address = customerAddress,
                    CustomerId = customerId,
                    DeliveryPrice = deliveryPrice,
                    Entrance = entrance,
                    FlatNumber = flatNumber,
                    FloorNumber = floorNumber,
                    Location = string.IsNullOrWhiteSpace(lat) || string.IsNullOrWhiteSpace(lon)
                        ? null
                        : new() { Latitude = lat, Longitude = lon }
                };

                _dbContext.CustomerAddresses.Add(existedCustomerAddress);
                await _dbContext.SaveChangesAsync();
            }
            else
            {
                // For an existing address these four fields are always overwritten, blanks
                // included.
                existedCustomerAddress.DeliveryPrice = deliveryPrice;
                existedCustomerAddress.FloorNumber = floorNumber;
                existedCustomerAddress.FlatNumber = flatNumber;
                existedCustomerAddress.Entrance = entrance;

                if (!string.IsNullOrWhiteSpace(lat) && !string.IsNullOrWhiteSpace(lon))
                {
                    (existedCustomerAddress.Location ??= new()).Latitude = lat;
                    existedCustomerAddress.Location.Longitude = lon;
                }

                await _dbContext.SaveChangesAsync();
            }

            return existedCustomerAddress;
        }

        // A blank address yields null, and the caller then leaves the address id null.
        return null;
    }
}
