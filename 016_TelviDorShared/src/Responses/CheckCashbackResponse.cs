/*
 * Binds a cashback balance check reply and derives CashbackStatus from its status and message
 * texts.
 */
using Newtonsoft.Json;

namespace TelviDor.Shared.Responses
{
    public class CheckCashbackResponse
    {
        [JsonProperty("balance")]
        public decimal Balance { get; set; }

        [JsonProperty("phone_number")]
        public string PhoneNumber { get; set; }

        [JsonProperty("status")]
        public string Status { get; set; }

        [JsonProperty("message")]
        public string ErrorMessage { get; set; }

        public CashbackStatus CashbackStatus
        {
            // Blank status gives Error, and success wins whatever the message says. Otherwise the
            // message decides: status error with message insufficient_funds yields
            // InsufficientFunds, and an unknown message yields Error. All comparisons are
            // case-sensitive.
            get
            {
                if (string.IsNullOrWhiteSpace(Status))
                {
                    return CashbackStatus.Error;
                }

                if (Status == "success")
                {
                    return CashbackStatus.Success;
                }

                if (ErrorMessage == "token_not_valid")
                {
                    return CashbackStatus.InvalidToken;
                }

                if (ErrorMessage == "insufficient_funds")
                {
                    return CashbackStatus.InsufficientFunds;
                }

                return CashbackStatus.Error;
            }
        }
    }
}
