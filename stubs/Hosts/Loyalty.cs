// Stand-in for the Evnovik loyalty service of the synchronization cloud (prefix /sync/api/v1/desktop/loyalty, the
// server's "WebEvnovik" client). POST settings keeps the settings (LoyaltySettingsResponse: Setting, AllowedOrderTypes,
// AllowedPaymentMethodGuidIds, ExcludedCategorySyncIds, ExcludedProductSyncIds) and GET settings gives them back (404
// before any). POST customers keeps the customers sent ([{"phone","name","balance","cardNumber"}]; each gets an id).
// customer?phone=, lookup ({Id|PhoneNumber|CardNumber}), calculate-redeem ({Phone, OrderTotal, OrderType,
// PaymentMethodsGuidId}: the most that may be redeemed is the balance capped by MaxRedeemPercentPerOrder of the total,
// refused below MinOrderAmountForRedeem, for an order type or payment method not allowed, or with loyalty disabled) and
// bind-card ({Phone, CardNumber}) answer from those, in the {success, error, errorCode, value} envelope.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace TelviDor.Stubs;

public static class Loyalty
{
    // Reads a property whatever the case of its name (the program sends PascalCase, tries may send camelCase).
    private static JsonNode Get(JsonNode node, string name) =>
        (node as JsonObject)?.FirstOrDefault(p => string.Equals(p.Key, name, StringComparison.OrdinalIgnoreCase)).Value;

    private static decimal Dec(JsonNode node) => node == null ? 0 : decimal.Parse(node.ToString(), System.Globalization.CultureInfo.InvariantCulture);

    private static IResult Ok(JsonNode value) => Results.Json(new JsonObject { ["success"] = true, ["value"] = value });

    private static IResult Fail(string error) => Results.Json(new JsonObject { ["success"] = false, ["error"] = error, ["errorCode"] = 1000 });

    public static void MapLoyalty(this WebApplication app)
    {
        var customers = new ConcurrentDictionary<string, JsonObject>();
        JsonNode settings = null;
        var loyalty = app.MapGroup("/sync/api/v1/desktop/loyalty");

        loyalty.MapPost("/settings", async (HttpRequest request) => Results.Json(settings = await Store.ReadBody(request)));
        loyalty.MapGet("/settings", () => settings == null ? Results.NotFound() : Results.Json(settings.DeepClone()));
        loyalty.MapPost("/customers", async (HttpRequest request) =>
        {
            var body = await Store.ReadBody(request);
            foreach (var sent in body is JsonArray list ? list.ToArray() : new[] { body })
            {
                var customer = new JsonObject
                {
                    ["customerId"] = Guid.NewGuid().ToString(), ["customerName"] = Get(sent, "name")?.ToString(),
                    ["customerPhoneNumber"] = Get(sent, "phone")?.ToString(), ["cardNumber"] = Get(sent, "cardNumber")?.ToString(),
                    ["balance"] = Dec(Get(sent, "balance")), ["todayEarned"] = 0, ["todayEarnedChecks"] = 0, ["todayRedeemed"] = 0, ["todayRedeemedChecks"] = 0
                };
                customers[(string)customer["customerPhoneNumber"]] = customer;
            }
            return Results.Json(new JsonArray(customers.Values.Select(c => c.DeepClone()).ToArray()));
        });

        JsonObject Find(string id, string phone, string card) => customers.Values.FirstOrDefault(c =>
            (!string.IsNullOrEmpty(id) && (string)c["customerId"] == id) || (!string.IsNullOrEmpty(phone) && (string)c["customerPhoneNumber"] == phone)
            || (!string.IsNullOrEmpty(card) && (string)c["cardNumber"] == card));

        loyalty.MapGet("/customer", (string phone) => Find(null, phone, null) is { } c ? Ok(c.DeepClone()) : Fail("Customer not found"));
        loyalty.MapPost("/lookup", async (HttpRequest request) =>
        {
            var body = await Store.ReadBody(request);
            return Find(Get(body, "id")?.ToString(), Get(body, "phoneNumber")?.ToString(), Get(body, "cardNumber")?.ToString()) is { } c
                ? Ok(c.DeepClone()) : Fail("Customer not found");
        });
        loyalty.MapPost("/bind-card", async (HttpRequest request) =>
        {
            var body = await Store.ReadBody(request);
            if (Find(null, Get(body, "phone")?.ToString(), null) is not { } c) return Fail("Customer not found");
            var previous = (string)c["cardNumber"];
            c["cardNumber"] = Get(body, "cardNumber")?.ToString();
            return Ok(new JsonObject
            {
                ["customerId"] = c["customerId"]?.ToString(), ["phone"] = (string)c["customerPhoneNumber"], ["cardNumber"] = (string)c["cardNumber"], ["previousCardNumber"] = previous
            });
        });
        loyalty.MapPost("/calculate-redeem", async (HttpRequest request) =>
        {
            var body = await Store.ReadBody(request);
            if (Find(null, Get(body, "phone")?.ToString(), null) is not { } c) return Fail("Customer not found");
            var setting = Get(settings, "setting");
            var total = Dec(Get(body, "orderTotal"));
            var balance = Dec(c["balance"]);
            var types = (Get(settings, "allowedOrderTypes") as JsonArray)?.Select(t => t.ToString()).ToList() ?? new();
            var methods = (Get(settings, "allowedPaymentMethodGuidIds") as JsonArray)?.Select(t => t.ToString()).ToList() ?? new();
            var reason = setting == null || Get(setting, "isEnabled")?.GetValue<bool>() != true ? "Loyalty is disabled"
                : total < Dec(Get(setting, "minOrderAmountForRedeem")) ? "Order total is below the minimum"
                : types.Count > 0 && !types.Contains(Get(body, "orderType")?.ToString()) ? "Order type is not allowed"
                : methods.Count > 0 && (Get(body, "paymentMethodsGuidId") as JsonArray)?.Any(m => !methods.Contains(m.ToString())) == true ? "Payment method is not allowed"
                : balance <= 0 ? "No balance" : null;
            var max = reason != null ? 0 : Math.Min(balance, total * Dec(Get(setting, "maxRedeemPercentPerOrder")) / 100);
            var unlim = setting == null || Get(setting, "redeemUnlim")?.GetValue<bool>() == true;
            return Ok(new JsonObject
            {
                ["canRedeem"] = reason == null, ["balance"] = balance, ["maxRedeemAmount"] = max, ["reason"] = reason,
                ["remainingDailyLimit"] = unlim ? null : Get(setting, "redeemDailyMaxAmount")?.DeepClone(),
                ["remainingDailyChecks"] = unlim ? null : Get(setting, "redeemDailyMaxChecks")?.DeepClone()
            });
        });
    }
}
