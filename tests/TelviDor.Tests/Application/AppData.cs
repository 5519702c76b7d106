/*
 * Seeds the rows the application tests need and calls the server's services, each through a fresh
 * dependency-injection scope, so every helper call gets its own scoped services and database
 * context. Use is the base: Db narrows it to the context, Add builds on Db to insert and save one
 * entity, and the product, worker, shift and order helpers build on Add or Use. The payment-method
 * and admin lookups expect those rows to exist already. The shift and order helpers fail the
 * running test through xUnit asserts when the service reports no success.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Telvidor.Application.Contract.Models;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Services;
using Xunit;

namespace TelviDor.Tests.Application
{
    /// <summary>Rows the rules work on, written through the server's own context.</summary>
    internal static class AppData
    {
        /// <summary>
        /// GuidId values of payment methods; MethodId turns them into row ids.
        /// </summary>
        public const string Cash = "59FFAC8D-ACE5-4758-8FB7-6C1F69713C37", Card = "3C9889C8-1A85-4172-B3BA-0B0C91F05411";

        public static async Task<T> Use<TService, T>(this IServiceProvider services, Func<TService, Task<T>> action)
        {
            // The scope is disposed only after the awaited action ends, so a scoped context stays
            // alive while the action queries it; entities returned from one call are no longer
            // tracked by the context of the next.
            using var scope = services.CreateScope();
            return await action(scope.ServiceProvider.GetRequiredService<TService>());
        }

        public static Task<T> Db<T>(this IServiceProvider services, Func<TelviDorDbContext, Task<T>> action) =>
            services.Use(action);

        public static Task<T> Add<T>(this IServiceProvider services, T entity) where T : class =>
            services.Db(async db => { db.Add(entity); await db.SaveChangesAsync(); return entity; });

        /// <summary>
        /// The title takes the first eight hex digits of a new GUID, so products from separate
        /// calls differ; each product also inserts its own new category through the navigation.
        /// </summary>
        public static Task<Product> AddProduct(this IServiceProvider services, decimal price, int? warehouseId = null, string icps = "10899001001000000") =>
            services.Add(new Product
            {
                Title = "P-" + Guid.NewGuid().ToString("N")[..8], Price = price, InSale = true, Icps = icps, BarCode = "478000000001",
                PackageCode = "1500", WarehouseId = warehouseId, ProductCategory = new ProductCategory { Title = "Test", InSale = true }
            });

        public static Task<int> MethodId(this IServiceProvider services, string guid) =>
            services.Db(db => db.PaymentMethods.Where(t => t.GuidId == guid).Select(t => t.Id).FirstAsync());

        public static Task<int> AdminId(this IServiceProvider services) =>
            services.Db(db => db.Workers.Where(t => t.Code == "1234").Select(t => t.Id).FirstAsync());

        /// <summary>A new worker with every permission.</summary>
        public static Task<Worker> AddWorker(this IServiceProvider services, string name) => services.Add(new Worker
        {
            Name = name, Code = Random.Shared.Next(100000, 999999).ToString(),
            Permissions = Permissions.All().Select(t => new WorkerPermission { Name = t }).ToList()
        });

        /// <summary>A new worker with every permission and a shift of his own opened through IShiftService.</summary>
        public static async Task<(int WorkerId, int ShiftId)> OpenShiftOfNewWorker(this IServiceProvider services)
        {
            var worker = await services.AddWorker("Cashier");
            // Each shift gets its own new active terminal with a random token, whose token is
            // passed to OpenWorkerShift.
            var terminal = await services.Add(new Terminal { Title = "T", Token = Guid.NewGuid().ToString(), IsActive = true });
            var shift = await services.Use<IShiftService, TelviDor.Shared.Responses.Result<ActiveShiftDto>>(s => s.OpenWorkerShift(worker.Id, terminal.Token, 0m));
            // Fails the test with the service's message when the shift could not be opened.
            Assert.True(shift.IsSuccess, shift.Message);
            return (worker.Id, shift.Value.Id);
        }

        /// <summary>
        /// Total is price times count, e.g. price 100 at count 2 gives 200; servicePercent and
        /// takeAway set the two item flags sent to the service.
        /// </summary>
        public static OrderitemDto Item(Product product, decimal count, bool servicePercent = true, bool takeAway = false) => new()
        {
            ProductId = product.Id, Price = product.Price, Count = count, Total = product.Price * count,
            UseInServicePercentage = servicePercent, IsTakeAway = takeAway
        };

        public static PaymentOrderDto Pay(int methodId, decimal amount) => new() { PaymentMethodId = methodId, PaymentAmount = amount };

        public static async Task<IOrderResponse> CreateOrder(this IServiceProvider services, CreateOrderDto dto)
        {
            var result = await services.Use<IOrderCreateService, TelviDor.Shared.Responses.ResultWithError<IOrderResponse, CreatedOrUpdatedErrorResult>>(s => s.CreateOrder(dto));
            // Fails the test with the error code and message of the failed result.
            Assert.True(result.IsSuccess, $"{result.ErrorCode} {result.Message}");
            return result.Value;
        }
    }
}
