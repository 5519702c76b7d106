/*
 * Declares the Yumio delivery calls, which mirror the Noor contract: evaluate, create, update,
 * read, re-order and cancel. It also defines the result shapes these calls return. The create,
 * update and re-order results carry the online order id, Yumio's display id and a numeric stage.
 * The detail result adds the route stops, pricing, distance and courier.
 */
using System.Threading;
using System.Threading.Tasks;
using TelviDor.Synchronization.Api.Contracts.Models;
using TelviDor.Synchronization.Api.Contracts.Models.Yumio;

namespace TelviDor.Synchronization.Api.Contracts.Interfaces
{
    public interface IYumioApiService
    {
        /// <summary>
        /// As with the Noor counterpart, evaluation is the only call that takes no
        /// CancellationToken.
        /// </summary>
        Task<ResponseResult<YumioEvalResponse>> EvaluateYumioOrder(YumioEvalRequest request);
        Task<ResponseResult<YumioOrderCreatedResponse>> CreateYumioOrder(YumioEvalRequest request, CancellationToken ct);
        Task<ResponseResult<YumioOrderUpdatedResponse>> UpdateYumioOrder(int onlineOrderId, YumioEvalRequest request, CancellationToken ct);
        Task<ResponseResult<YumioDetailDto>> GetYumioDetail(int onlineOrderId, CancellationToken ct);
        Task<ResponseResult<YumioOrderCreatedResponse>> YumioReOrder(int onlineOrderId, CancellationToken ct);
        Task<ResponseResult> CancelYumio(int onlineOrderId, CancellationToken ct);
    }

    /// <summary>
    /// Holds the same three fields as YumioOrderUpdatedResponse, but neither type derives from the
    /// other, so code written for one does not accept the other.
    /// </summary>
    public class YumioOrderCreatedResponse
    {
        public int OnlineOrderId { get; set; }
        public string DisplayId { get; set; }
        public int Stage { get; set; }
    }

    public class YumioOrderUpdatedResponse
    {
        public int OnlineOrderId { get; set; }
        public string DisplayId { get; set; }
        public int Stage { get; set; }
    }

    /// <summary>
    /// Has no JsonPropertyName attributes, so under default System.Text.Json settings it uses the
    /// C# property names as JSON keys.
    /// </summary>
    public class YumioDetailDto
    {
        public int Id { get; set; }
        public string DisplayId { get; set; }
        /// <summary>
        /// Stage is a plain int here, while YumioEvalResponseData.Stage is the YumioOrderStages
        /// enum.
        /// </summary>
        public int Stage { get; set; }
        public string PaymentType { get; set; }
        public string Reason { get; set; }

        public YumioStopDto Origin { get; set; }
        public YumioStopDto Destination { get; set; }
        public YumioPricingDto Pricing { get; set; }
        public YumioDistanceDto Distance { get; set; }
        public YumioCourierDto Courier { get; set; }
    }

    public class YumioStopDto
    {
        public string Id { get; set; }
        public string Address { get; set; }

        public string Entrance { get; set; }
        public string DoorPhone { get; set; }
        public string Apartment { get; set; }
        /// <summary>
        /// Nullable, unlike the int Floor on the request-side YumioOrigin and YumioDestination.
        /// </summary>
        public int? Floor { get; set; }
        public string Comment { get; set; }

        public YumioClientInfoDto Client { get; set; }
    }

    public class YumioClientInfoDto
    {
        public string Phone { get; set; }
        public string Name { get; set; }
    }

    public class YumioPricingDto
    {
        public int Total { get; set; }
        public int Products { get; set; }
        public int DeliveryFee { get; set; }
    }

    public class YumioDistanceDto
    {
        public int OrderDistance { get; set; }
    }

    public class YumioCourierDto
    {
        public string Name { get; set; }
        public string Phone { get; set; }
        public string VehicleType { get; set; }
    }
}
