/*
 * Tests loyalty calls through LoyaltyController with a LoyaltyService whose cloud API is the
 * in-memory Cloud class. Call builds each controller over a service from the request's scope and
 * passes Cloud explicitly, so settings, customer lookups and redeem checks are answered from what
 * Cloud holds. Cloud is an instance field, so each test gets its own. The settings test writes the
 * shared settings back to disabled when it ends.
 */
using Evnovik.Integration;
using Evnovik.Integration.EvnovikLoyalty;
using Evnovik.Integration.EvnovikLoyalty.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using TelviDor.Domain.Entities;
using TelviDor.Shared.DTO;
using TelviDor.Shared.DTO.Loyalty;
using TelviDor.Shared.Responses;
using TelviDor.Tests.Application;
using TelviDor.WebApi.Controllers;
using TelviDor.WebApi.Services.Loyalty;
using Xunit;

namespace TelviDor.Tests.Server
{
    // The desktop's loyalty calls through LoyaltyController and the server's
    // LoyaltyService, with the cloud's loyalty service answering from what it is sent.
    [Collection("server")]
    public class LoyaltyControllerTests(ServerFixture fixture)
    {
        /// <summary>
        /// It keeps the settings a test gives it, the last redeem request and the bound card.
        /// </summary>
        private readonly Cloud _cloud = new();

        // The controller over a LoyaltyService of the request's scope that asks the cloud here.
        private Task<T> Call<T>(Func<LoyaltyController, Task<T>> action) => fixture.Call<LoyaltyController, T>(c =>
            action(new LoyaltyController(ActivatorUtilities.CreateInstance<LoyaltyService>(c.HttpContext.RequestServices, (IEvnovikLoyaltyApiService)_cloud))));

        /// <summary>
        /// A result that is not an ObjectResult holding a Result&lt;T&gt; throws
        /// InvalidCastException here.
        /// </summary>
        private static Result<T> Value<T>(IActionResult result) => (Result<T>)((ObjectResult)result).Value;

        // Sync keeps the cloud's settings, naming payment methods by their local titles; a redeem
        // check sends the cloud the GuidIds of the local payment ids. The settings are synced back
        // to disabled and empty at the end (they are one row for the whole server).
        [Fact]
        public async Task SyncedSettings_AreServed_AndRedeemChecksSendTheMethodsGuidIds()
        {
            // Allows only TakeAway orders and the card method by its GuidId, earns 5% and caps
            // redeeming at 30% of an order.
            _cloud.Settings = new LoyaltySettingsResponse
            {
                Setting = new LoyaltyCashbackSettingDesktopDto { IsEnabled = true, EarnPercent = 5, MaxRedeemPercentPerOrder = 30 },
                AllowedOrderTypes = new List<OrderType> { OrderType.TakeAway },
                AllowedPaymentMethodGuidIds = new List<string> { AppData.Card }
            };
            try
            {
                await Call(c => c.SyncSettings());
                var settings = await Call(c => c.GetSettings());
                Assert.Equal((true, 5m, 30m), (settings.Setting.IsEnabled, settings.Setting.EarnPercent, settings.Setting.MaxRedeemPercentPerOrder));
                Assert.Equal(new[] { OrderType.TakeAway }, settings.AllowedOrderTypes);
                // The allowed method comes back as the local card method's title.
                Assert.Equal(new[] { "Карта" }, settings.AllowedPaymentMethodGuidIds.Select(t => t.Title));

                var card = await fixture.Services.MethodId(AppData.Card);
                // With OrderTotal 200 and a 30% cap, Cloud answers 200 × 30 / 100 = 60.
                var result = Value<CalculateRedeemResultDto>(await Call(c => c.CalculateRedeem(new CalculateRedeemRequestDto
                {
                    Phone = "+998901112233", OrderTotal = 200m, OrderType = OrderType.TakeAway, PaymentMethodsId = new[] { card }
                })));
                Assert.Equal((true, 60m), (result.Value.CanRedeem, result.Value.MaxRedeemAmount));
                // The local payment id reached the cloud as its GuidId.
                Assert.Equal(new[] { AppData.Card }, _cloud.Calculated.PaymentMethodsGuidId);
            }
            finally
            {
                // An empty setting has IsEnabled false, and that is what the sync writes back.
                _cloud.Settings = new LoyaltySettingsResponse { Setting = new LoyaltyCashbackSettingDesktopDto() };
                await Call(c => c.SyncSettings());
            }
        }

        [Fact]
        public async Task Customer_IsLookedUpByPhone_AndACardBoundToIt()
        {
            // The one phone Cloud knows gives its customer with balance 3000.
            var customer = Value<GetLoyaltyCustomerDto>(await Call(c => c.GetCustomer("+998907778899")));
            Assert.Equal(("Dilnoza", 3000m), (customer.Value.CustomerName, customer.Value.Balance));
            // Any other phone gets Fail from Cloud, which the controller answers with BadRequest.
            Assert.IsType<BadRequestObjectResult>(await Call(c => c.GetCustomer("+998900000000")));

            // Cloud starts with CARD-1 bound, so binding CARD-2 reports CARD-1 as the previous
            // card.
            var bound = Value<LoyaltyBindCardResultDto>(await Call(c => c.BindCard(new LoyaltyBindCardRequest("+998907778899", "CARD-2"))));
            Assert.Equal(("CARD-2", "CARD-1"), (bound.Value.CardNumber, bound.Value.PreviousCardNumber));
        }

        // The cloud's loyalty service: one customer, the settings it is given, and a redeem cap
        // of MaxRedeemPercentPerOrder of the order total.
        private class Cloud : IEvnovikLoyaltyApiService
        {
            public LoyaltySettingsResponse Settings;
            /// <summary>
            /// The last redeem request, kept for the assertions.
            /// </summary>
            public CalculateRedeemRequest Calculated;
            private string _card = "CARD-1";

            public Task<ApiResult<LoyaltySettingsResponse>> GetLoyaltySettings() => Task.FromResult(ApiResult<LoyaltySettingsResponse>.Success(Settings));

            public Task<ApiResult<CalculateRedeemResult>> CalculateRedeemAsync(CalculateRedeemRequest request, CancellationToken ct = default)
            {
                Calculated = request;
                return Task.FromResult(ApiResult<CalculateRedeemResult>.Success(new CalculateRedeemResult
                {
                    CanRedeem = true, Balance = 1000m, MaxRedeemAmount = request.OrderTotal * Settings.Setting.MaxRedeemPercentPerOrder / 100
                }));
            }

            public Task<ApiResult<LoyaltyCustomerDto>> GetCustomer(string phone, CancellationToken ct = default) =>
                Task.FromResult(phone == "+998907778899"
                    ? ApiResult<LoyaltyCustomerDto>.Success(new LoyaltyCustomerDto { CustomerPhoneNumber = phone, CustomerName = "Dilnoza", Balance = 3000m, CardNumber = _card })
                    : ApiResult<LoyaltyCustomerDto>.Fail(ApiErrorCode.BadRequest, 1000, "not found"));

            public Task<ApiResult<LoyaltyBindCardResult>> BindCardAsync(LoyaltyBindCardRequest request, CancellationToken ct = default)
            {
                var previous = _card;
                _card = request.CardNumber;
                return Task.FromResult(ApiResult<LoyaltyBindCardResult>.Success(new LoyaltyBindCardResult { Phone = request.Phone, CardNumber = _card, PreviousCardNumber = previous }));
            }

            /// <summary>
            /// None of the tests here make these calls, so they throw and any unexpected use fails
            /// the test.
            /// </summary>
            public Task<ApiResult<LoyaltyCustomerDto>> LookupCustomer(LookupRequest request, CancellationToken ct = default) => throw new NotSupportedException();
            public Task<ApiResult<LoyaltyRedeemResult>> RedeemAsync(RedeemRequest request, CancellationToken ct = default) => throw new NotSupportedException();
            public Task<ApiResult<LoyaltyReverseResult>> Reverse(LoyaltyRefundRequest loyaltyRefundRequest, CancellationToken ct = default) => throw new NotSupportedException();
            public Task<ApiResult<LoyaltyHoldResult>> HoldAsync(LoyaltyHoldRequest request, CancellationToken ct = default) => throw new NotSupportedException();
            public Task<ApiResult<LoyaltyCommitResult>> CommitAsync(LoyaltyCommitRequest request, CancellationToken ct = default) => throw new NotSupportedException();
            public Task<ApiResult<LoyaltyRollbackResult>> RollbackAsync(LoyaltyRollbackRequest request, CancellationToken ct = default) => throw new NotSupportedException();
        }
    }
}
