/*
 * Stores per-device-type counts and the subscription plan as HMAC-SHA256 hex strings rather than
 * plain numbers. The key is the organization code read at construction plus a fixed constant.
 * CreateOrUpdateDeivces replaces every AppDevices row with four new ones. GetAllPermissions and
 * GetSubscriptionPlan recover each number by hashing candidates 1 to MAX until one matches. A
 * stored value that matches no candidate reads back as 0.
 */
using System;
using System.Collections.Generic;
using TelviDor.Shared;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading.Tasks;
using Telvidor.Application.Contract.Services;
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Infrastructure.Context;
using TelviDor.Shared.DTO;
using TelviDor.Shared.Responses;
using TelviDor.Shared.Services;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.Caching.Memory;

namespace Telvidor.Application.Services;

public class AppDeviceService(TelviDorDbContext dbContext, IRegEditValueProvider regEditValueProvider, IMemoryCache memoryCache) : IAppDeviceService
{
    /// <summary>
    /// The organization code is part of the HMAC key, so construction fails without it and stored
    /// values only match under the same code.
    /// </summary>
    private readonly string _orgCode = regEditValueProvider.GetOrganizationCode() ?? throw new ArgumentNullException("Organization code is null");

    /// <summary>
    /// Upper bound of the reverse search, also used as the count when the DTO leaves one null.
    /// </summary>
    private const ushort MAX = 100;

    private const string KEY = "DEVICE_COUNT_HMAC_KEY_PLACEHOLDER";


    public async Task CreateOrUpdateDeivces(PanelDeviceAppDto panelDeviceAppDto)
    {
        // The cached entry under this key is dropped before the rows change.
        memoryCache.Remove("Cache_AppDevice");
        var deviceappDetails = await dbContext.AppDevices.ToListAsync();
        // Old rows are deleted and saved first, so afterwards the table holds just the four rows
        // added below.
        dbContext.AppDevices.RemoveRange(deviceappDetails);

        await dbContext.SaveChangesAsync();

        var waiterdApp = new AppDevice()
        {
            DeviceType = AppDeviceType.Waiter,
            Count = GenerateDeviceCountHash((int)AppDeviceType.Waiter, panelDeviceAppDto.Desktop ?? MAX)
        };

        var courierApp = new AppDevice()
        {
            DeviceType = AppDeviceType.Courier,
            Count = GenerateDeviceCountHash((int)AppDeviceType.Courier, panelDeviceAppDto.Mobile ?? MAX)
        };

        var kdsApp = new AppDevice()
        {
            DeviceType = AppDeviceType.KDS,
            Count = GenerateDeviceCountHash((int)AppDeviceType.KDS, panelDeviceAppDto.KDS ?? MAX)
        };

        // The plan is hashed under the Account type as its enum number, and an unrecognised tariff
        // string becomes None.
        var panelApp = new AppDevice()
        {
            DeviceType = AppDeviceType.Account,
            Count = GenerateDeviceCountHash((int)AppDeviceType.Account, FromStrTariff(panelDeviceAppDto.Tariff))
        };

        dbContext.AppDevices.AddRange(waiterdApp, courierApp, kdsApp, panelApp);
        await dbContext.SaveChangesAsync();
    }

    public async Task<IEnumerable<AppPermision>> GetAllPermissions()
    {
        // The Account row holds the plan, not a device count, so it is left out.
        var deviceAppDetails = await dbContext.AppDevices.Where(t => t.DeviceType != AppDeviceType.Account).ToListAsync();

        var permissions = new List<AppPermision>();
        foreach (var deviceAppDetail in deviceAppDetails)
        {
            var count = GetDeviceCountFromHash(deviceAppDetail.DeviceType, deviceAppDetail.Count);
            permissions.Add(new AppPermision() { DeviceType = deviceAppDetail.DeviceType, Count = count });
        }

        // Waiter, KDS and Courier each appear in the result even without a row, reported with
        // count 0.
        foreach (var type in new[] { AppDeviceType.Waiter, AppDeviceType.KDS, AppDeviceType.Courier })
        {
            if (!deviceAppDetails.Any(t => t.DeviceType == type))
            {
                permissions.Add(new AppPermision() { DeviceType = type, Count = 0 });
            }
        }
        return permissions;
    }

    public async Task<Result<SubscriptionPlan>> GetSubscriptionPlan()
    {
        var tarifFromDb = await dbContext.AppDevices.FirstOrDefaultAsync(t => t.DeviceType == AppDeviceType.Account);
        if (tarifFromDb is null)
        {
            return Result<SubscriptionPlan>.CreateFail(Constants.UnableDetermineTarfifException);
        }
        var tarif = GetDeviceCountFromHash(tarifFromDb.DeviceType, tarifFromDb.Count);

        // 0 is what the reverse search returns when nothing matches, so it is treated as an
        // unknown plan.
        if (tarif == 0)
        {
            return Result<SubscriptionPlan>.CreateFail(Constants.UnableDetermineTarfifException);
        }
        return Result<SubscriptionPlan>.CreateSuccess((SubscriptionPlan)tarif);
    }
    private string GenerateDeviceCountHash(int deviceType, ushort count)
    {
        // For example, deviceType 2 with count 5 hashes the text "2:5".
        var raw = $"{deviceType}:{count}";

        var key = Encoding.UTF8.GetBytes(_orgCode + KEY);
        var data = Encoding.UTF8.GetBytes(raw);

        using var hmac = new HMACSHA256(key);
        var hash = hmac.ComputeHash(data);

        // Gives 64 uppercase hex characters for the 32-byte hash.
        return Convert.ToHexString(hash);
    }

    private ushort GetDeviceCountFromHash(AppDeviceType appDevice, string storedHash)
    {
        // Up to 100 HMAC computations per lookup. Only values from 1 to MAX can be found, and
        // anything else, including 0, returns 0.
        for (ushort i = 1; i <= MAX; i++)
        {
            var generatedHash = GenerateDeviceCountHash((int)appDevice, i);

            // Ignoring case lets a stored hash in either case match the uppercase output.
            if (string.Equals(generatedHash, storedHash, StringComparison.OrdinalIgnoreCase))
                return i;
        }
        return 0;
    }
    private static ushort FromStrTariff(string tariff)
    {
        SubscriptionPlan plan;
        switch (tariff)
        {
            case "start":
                plan = SubscriptionPlan.Start;
                break;
            case "standart":
                plan = SubscriptionPlan.Standart;
                break;
            case "pro":
                plan = SubscriptionPlan.Pro;
                break;
            case "legacy":
                plan = SubscriptionPlan.Legacy;
                break;
            case "enterprise":
                plan = SubscriptionPlan.Enterprise;
                break;
            default:
                plan = SubscriptionPlan.None;
                break;
        }

        return (ushort)plan;
    }
}
