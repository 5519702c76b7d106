using System.Threading;
using System.Threading.Tasks;
using Evnovik.Integration.Tilla.Models;

namespace Evnovik.Integration.Tilla;

/// <summary>
/// Тиллаа API хизмат — бүх тиллаа API дуудлагуудыг боловсруулдаг
/// </summary>
public interface ITillaApiService
{
    /// <summary>
    /// QR кодыг шалгаж, харилцагчийн мэдээлэл авах
    /// </summary>
    Task<ApiResult<TillaLookupData>> LookupAsync(
        string merchantInn,
        string? qrData,
        string? customerCode = null,
        CancellationToken ct = default);

    /// <summary>
    /// Оноо шүүр хийх — идемпотент
    /// </summary>
    Task<ApiResult<TillaRedemptionData>> RedeemAsync(
        string merchantInn,
        string? qrData,
        string customerCode,
        int pointsToRedeem,
        string idempotencyKey,
        CancellationToken ct = default);

    /// <summary>
    /// Худалдан авалтыг буцаах
    /// </summary>
    Task<ApiResult<TillaReversalData>> ReverseAsync(
        string redemptionId,
        string idempotencyKey,
        string? reason = null,
        CancellationToken ct = default);
}
