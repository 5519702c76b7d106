/*
 * Gives derived services a shared way to turn an external order's delivery details into a stored
 * customer and, when an address is given, a stored address. It looks up a non-deleted customer by
 * phone number, then either creates one or updates the customer's name. Next it finds or creates
 * the matching address, and returns the ids, phone and address together.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using Microsoft.EntityFrameworkCore;

namespace Telvidor.Application.Services
{
    public abstract class ExternalOrderBaseService
    {
        protected readonly TelviDorDbContext _dbContext;

        public ExternalOrderBaseService(TelviDorDbContext dbContext)
        {
            _dbContext = dbContext;
        }
        protected async Task<Application.Contract.Models.CustomerAndAddress> FindOrCreateCustomerInfo
            (Telvidor.Application.Contract.Models.DeliveryInfo deliveryInfo)
        {

            // A phone number made of exactly three space-separated parts is cut down to its first
            // part, and any other count keeps the whole string. Example: "555 ext 12" becomes
            // "555", while "555 123" stays as given.
            var phoneNumberSplit = deliveryInfo.PhoneNumber.Split(' ', StringSplitOptions.RemoveEmptyEntries);



            string phoneNumber = deliveryInfo.PhoneNumber;
            var result = new Application.Contract.Models.CustomerAndAddress();

            if (phoneNumberSplit.Length == 3)
            {
                phoneNumber = phoneNumberSplit[0];
            }
            var customer = await _dbContext.Customers.FirstOrDefaultAsync(c => c.PhoneNumber == phoneNumber && !c.IsDeleted);
            if (customer == null)
            {
                customer = new Customer()
                {
                    FIO = deliveryInfo.ClientName,
                    PhoneNumber = phoneNumber
                };

                // Saved at once so the generated customer Id is available for the address lookup
                // and the result.
                await _dbContext.AddAsync(customer);
                await _dbContext.SaveChangesAsync();

            }
            else if (customer.FIO != deliveryInfo.ClientName)
            {
                // The name change is only marked here and is written when SaveChangesAsync next
                // runs on this context, such as the address save below.
                customer.FIO = deliveryInfo.ClientName;
                _dbContext.Update(customer);
            }
            if (deliveryInfo.DeliveryAddress != null)
            {
                // Addresses are matched by exact full text for this customer, so the same text
                // under another customer gets its own row.
                var customerAddress =
                    await _dbContext
                        .CustomerAddresses
                        .FirstOrDefaultAsync(x => x.Address == deliveryInfo.DeliveryAddress.Full && x.CustomerId == customer.Id);
                if (customerAddress == null)
                {
                    customerAddress = new CustomerAddress()
                    {
                        Address = deliveryInfo.DeliveryAddress.Full,
                        CustomerId = customer.Id,
                        Location = new Location
                        {
                            Latitude = deliveryInfo.DeliveryAddress.Latitude,
                            Longitude = deliveryInfo.DeliveryAddress.Longitude,
                        }
                    };
                    // Saved at once so the new address Id can go into the result.
                    await _dbContext.AddAsync(customerAddress);
                    await _dbContext.SaveChangesAsync();
                }

                result.Address = customerAddress.Address;
                result.CustomerAddressId = customerAddress.Id;
            }

            // Without a delivery address, the address fields of the result keep their default
            // values.
            result.CustomerId = customer.Id;
            result.PhoneNumber = customer.PhoneNumber;
            return result;
        }
    }
}
