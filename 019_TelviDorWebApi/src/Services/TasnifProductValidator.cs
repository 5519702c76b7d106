/*
 * Looks up classifier data for products by ICPS code and checks marking labels with the external
 * classifier service before a sale or refund. It also refreshes each product's UseLabel flag and
 * package names from that service in bulk. The request-scoped context serves the lookups and the
 * update-log queries. The bulk refresh opens its own service scope for its context and SignalR
 * hub. Each bulk run writes a LabelUpdateLogs row before starting, and CanRequestUpdate reads that
 * row to limit how often runs can start.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using TelviDor.Domain.Entities;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.VCR.Interfaces;
using TelviDor.VCR.Models;
using TelviDor.VCR.Options;
using TelviDor.WebApi.Hubs;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using Microsoft.EntityFrameworkCore;
using Microsoft.AspNetCore.SignalR;
using Newtonsoft.Json;

namespace TelviDor.WebApi.Services;

public class TasnifProductValidator : ITasnifProductValidator
{
    /// <summary>
    /// Request-scoped context used by every method except the bulk refresh, which resolves its own
    /// from a new scope.
    /// </summary>
    private readonly TelviDorDbContext _dbContext;
    private readonly ITasnifSoliqApiService _tasnifSoliqService;
    private readonly ILogger<TasnifProductValidator> _logger;
    /// <summary>
    /// Lets UpdateAllProductsUseLabelAsync build a DbContext and hub context whose lifetime is
    /// bounded by the method itself.
    /// </summary>
    private readonly IServiceScopeFactory _serviceScopeFactory;
    private readonly IOptions<TasnifOptions> _options;

    public TasnifProductValidator(TelviDorDbContext dbContext,
        ITasnifSoliqApiService tasnifSoliqService,
        ILogger<TasnifProductValidator> logger,
        IServiceScopeFactory serviceScopeFactory, 
        IOptions<TasnifOptions> options)
    {
        _dbContext = dbContext;
        _tasnifSoliqService = tasnifSoliqService;
        _logger = logger;
        _serviceScopeFactory = serviceScopeFactory;
        _options = options;
    }

    /// <summary>
    /// Passes null as the first argument and the code as the second. The HttpRequestException
    /// filtered on an inner TimeoutException must come before the plain HttpRequestException catch,
    /// or timeouts would be reported as lost connection.
    /// </summary>
    public async Task<Result<IEnumerable<TasnifProductDto>>> GetMxikInfoByIcps(string icps)
    {
        try
        {
            var response = await _tasnifSoliqService.CheckProduct(null, icps);
            if (response.Success)
                return Result<IEnumerable<TasnifProductDto>>.CreateSuccess(response.Data);
            // An unsuccessful response carries no message here, unlike the exception paths below.
            return Result<IEnumerable<TasnifProductDto>>.CreateFail(Constants.SomethingWentWrong);
        }
        catch (HttpRequestException ex) when (ex.InnerException is TimeoutException)
        {
            return Result<IEnumerable<TasnifProductDto>>.CreateFail(Constants.RequestTimeout, "Сервер не отвечает (таймаут)");
        }
        catch (TaskCanceledException)
        {
            return Result<IEnumerable<TasnifProductDto>>.CreateFail(Constants.RequestTimeout, "Сервер долго не отвечает (возможен таймаут)");
        }
        catch (HttpRequestException)
        {
            return Result<IEnumerable<TasnifProductDto>>.CreateFail(Constants.NoInternetConnection, "нет соединения с интернетом");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка при попытки проверить продукт у soliq");
            return Result<IEnumerable<TasnifProductDto>>.CreateFail(Constants.SomethingWentWrong, "Что то пошло не так");
        }
    }

    public async Task<Result> CheckMarkProductCanBeSold(IEnumerable<ProductValidationOnkm> productValidationOnkms, bool isRefund)
    {
        // When the option is set, nothing is queried and every cart passes.
        if (_options.Value.IgnoreLabelValidation)
        {
            return Result.Success;
        }
        // Deferred sequence; EF translates the Contains below into an IN over these ids.
        var productsId = productValidationOnkms.Select(t => t.ProductId);
        // Only products flagged UseLabel are sent for checking, so unlabelled products in the cart
        // never reach the service.
        var products = await _dbContext.Products.Where(t => productsId.Contains(t.Id) && t.UseLabel).Select(t =>
            new
            {
                t.UseLabel,
                t.BarCode,
                t.Title,
                t.Icps,
                t.Id,
                t.PackageCode,
            }).ToListAsync();

        // A cart with only unlabelled products, or an empty one, succeeds without reading settings
        // or calling the service.
        if (products.Count == 0)
            return Result.Success;

        var vcrSettings = await _dbContext.VCRSettings.FirstOrDefaultAsync();
        // The owner TIN comes from the first VCRSettings row; a missing row or a blank TIN stops
        // validation before any request.
        if (vcrSettings == null || string.IsNullOrWhiteSpace(vcrSettings.CompnayINN))
        {
            return Result<IEnumerable<TasnifProductDto>>.CreateFail(153);
        }

        try
        {
            // Each labelled product takes Amount and marks from the first input entry with its id.
            // If the input holds two entries for one product, only the first one's quantity and
            // marks are sent. Marks are normalized before sending.
            var response = await _tasnifSoliqService.ValidateMarkProduct(new ValidateMarkProductDto
            {
                OwnerTin = vcrSettings.CompnayINN,
                Refund = isRefund,
                Products = products.Select(t => new ValidateMarkProducElementDto
                {
                    PackageCode = t.PackageCode,
                    ProductCode = t.Icps,
                    Amount = productValidationOnkms.FirstOrDefault(p => p.ProductId == t.Id).Qty,
                    KmIds = productValidationOnkms.FirstOrDefault(p => p.ProductId == t.Id).Marks.Select(s => s.NormalizeLabel())
                })
            });

            // On failure, the service's Message and MessageRu are joined with a newline into one
            // text.
            return response.Success ? Result.Success : Result.CreateFail(Constants.SomethingWentWrong, string.Join("\n", response.Message, response.MessageRu));
        }
        catch (HttpRequestException ex) when (ex.InnerException is TimeoutException)
        {
            return Result<IEnumerable<TasnifProductDto>>.CreateFail(Constants.RequestTimeout, "Сервер не отвечает (таймаут)");
        }
        catch (TaskCanceledException)
        {
            return Result<IEnumerable<TasnifProductDto>>.CreateFail(Constants.RequestTimeout, "Сервер долго не отвечает (возможен таймаут)");
        }
        catch (HttpRequestException)
        {
            return Result<IEnumerable<TasnifProductDto>>.CreateFail(Constants.NoInternetConnection, "нет соединения с интернетом");
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка при попытки проверить продукт у soliq");
            return Result<IEnumerable<TasnifProductDto>>.CreateFail(Constants.SomethingWentWrong, "Что то пошло не так");
        }
    }

    /// <summary>
    /// Allows a new bulk refresh only when the newest log entry is more than five minutes old. A
    /// run at 10:00 blocks until just after 10:05; exactly five minutes still returns false. The
    /// entry is written when a run starts, so unfinished or failed runs also count.
    /// </summary>
    public bool CanRequestUpdate()
    {
        var lastUpdate = _dbContext.LabelUpdateLogs
            .OrderByDescending(x => x.RequestedAt)
            .FirstOrDefault();

        if (lastUpdate == null)
            return true;

        // Compares local time with RequestedAt, which the refresh also sets from DateTime.Now.
        return (DateTime.Now - lastUpdate.RequestedAt) > TimeSpan.FromMinutes(5);
    }

    /// <summary>
    /// Returns null when no refresh has been logged yet; the worker who requested it is loaded with
    /// it.
    /// </summary>
    public async Task<LabelUpdateLog> GetLastUpdateLogAsync()
    {
        var lastUpdate = await _dbContext.LabelUpdateLogs
            .Include(x => x.RequestedByWorker)
            .OrderByDescending(x => x.RequestedAt)
            .FirstOrDefaultAsync();

        return lastUpdate;
    }

    /// <summary>
    /// Fetches classifier data once per distinct ICPS and writes UseLabel and package names through
    /// stub entities. It then saves everything in one batch, completes the log entry and tells hub
    /// clients to reload.
    /// </summary>
    public async Task<Result> UpdateAllProductsUseLabelAsync(int workerId)
    {
        // Создаем отдельный scope для фоновой работы
        using var scope = _serviceScopeFactory.CreateScope();
        var dbContext = scope.ServiceProvider.GetRequiredService<TelviDorDbContext>();
        var hubContext = scope.ServiceProvider.GetRequiredService<IHubContext<CommonHub>>();

        // Создаем запись о начале обновления
        var logEntry = new LabelUpdateLog
        {
            RequestedAt = DateTime.Now,
            RequestedByWorkerId = workerId,
            IsCompleted = false
        };
        // Saved before any work so the entry exists even if the run fails, and CanRequestUpdate
        // sees it at once.
        dbContext.LabelUpdateLogs.Add(logEntry);
        await dbContext.SaveChangesAsync();

        try
        {
            // Получаем все продукты, у которых есть ICPS и package code
            var products = await dbContext.Products
                .Where(p => !p.IsDeleted)
                .Where(p => !string.IsNullOrEmpty(p.Icps) && p.Icps.Length == 17)
                .Where(p => !string.IsNullOrEmpty(p.PackageCode))
                .Select(p => new
                {
                    p.Id,
                    p.Icps,
                    p.PackageCode,
                    p.UseLabel,
                    p.Title
                })
                .ToListAsync();

            // Counts products, not distinct codes.
            logEntry.TotalProductsChecked = products.Count;

            var changedProductIds = new List<int>();

            // Группируем по ICPS для оптимизации запросов
            var productsGroupedByIcps = products.GroupBy(p => p.Icps);

            foreach (var group in productsGroupedByIcps)
            {
                try
                {
                    // Запрашиваем информацию о продукте от Tasnif
                    var response = await _tasnifSoliqService.CheckProduct(null, group.Key);

                    if (!response.Success)
                    {
                        _logger.LogWarning("Не удалось проверить продукт с ICPS: {Icps}", group.Key);
                        continue;
                    }

                    // The response may list several entries; only one whose Mxik equals the
                    // queried code is used.
                    var tasnifProduct = response.Data?.FirstOrDefault(t => t.Mxik == group.Key);

                    if (tasnifProduct == null)
                    {
                        continue;
                    }

                    // Обновляем UseLabel для всех продуктов с этим ICPS
                    foreach (var product in group)
                    {
                        // A stub holding only the id is attached unchanged, so no full entity is
                        // loaded. Only the columns flagged modified below are written.
                        var dbProduct = new Domain.Entities.Product
                        {
                            Id = product.Id,
                            UseLabel = tasnifProduct.UseLabel
                        };
                        dbContext.Attach(dbProduct);

                        // Package codes are compared as strings with the product's stored
                        // PackageCode.
                        var matchingPackage = tasnifProduct.Packages
                            .FirstOrDefault(t => t.Code.ToString() == product.PackageCode);

                        if (matchingPackage != null)
                        {
                            dbProduct.PackageCodeRu = matchingPackage.NameRu;
                            dbProduct.PackageCodeUz = matchingPackage.NameLat;

                            dbContext.Entry(dbProduct).Property(x => x.PackageCodeRu).IsModified = true;
                            dbContext.Entry(dbProduct).Property(x => x.PackageCodeUz).IsModified = true;
                        }

                        // UseLabel is written and the id recorded only when the value actually
                        // differs.
                        if (product.UseLabel != tasnifProduct.UseLabel)
                        {
                            dbContext.Entry(dbProduct).Property(x => x.UseLabel).IsModified = true;
                            changedProductIds.Add(product.Id);

                            _logger.LogInformation(
                                "Изменен UseLabel для продукта {ProductTitle} (Id: {ProductId}): {OldValue} -> {NewValue}",
                                product.Title, product.Id, product.UseLabel, tasnifProduct.UseLabel);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure for one code is logged and the loop moves on. Stubs already
                    // attached for that group stay tracked and are saved with the rest.
                    _logger.LogError(ex, "Ошибка при проверке ICPS: {Icps}", group.Key);
                }
            }

            // Single save for all groups, after the loop.
            await dbContext.SaveChangesAsync();

            // Обновляем информацию в логе
            logEntry.TotalProductsChanged = changedProductIds.Count;
            // Changed ids are stored as a JSON array, e.g. [3,7], or [] when nothing changed.
            logEntry.ChangedProductIds = JsonConvert.SerializeObject(changedProductIds);
            logEntry.IsCompleted = true;
            // Marking the whole entry modified writes all its columns, including the counts set
            // above.
            dbContext.Entry(logEntry).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
            await dbContext.SaveChangesAsync();

            _logger.LogInformation("Обновление UseLabel завершено. Проверено: {Checked}, Изменено: {Changed}",
                logEntry.TotalProductsChecked, logEntry.TotalProductsChanged);
            // Clients are told to reload only after a successful run.
            await hubContext.Clients.All.SendAsync("ReloadMenu");
            return Result.Success;
        }
        catch (Exception ex)
        {
            _logger.LogError(ex, "Ошибка при массовом обновлении UseLabel");

            // Сохраняем информацию об ошибке в лог
            logEntry.IsCompleted = true;
            logEntry.ErrorMessage = ex.Message;
            dbContext.Entry(logEntry).State = Microsoft.EntityFrameworkCore.EntityState.Modified;
            await dbContext.SaveChangesAsync();

            return Result.CreateFail(Constants.SomethingWentWrong, ex.Message);
        }
    }
}
