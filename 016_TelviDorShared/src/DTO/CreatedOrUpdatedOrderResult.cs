/*
 * Builds the outcome of creating or updating an order. The outcome is either a success holding the
 * order response, or a failure with an error code, an optional message and optional typed error
 * detail. CreatedOrUpdatedErrorResult is that detail payload. Each of its factories fills only one
 * of its two detail parts and leaves the other null, so a consumer can tell a payment-side error
 * from a stock error by which part is set. Callers build results through the static factories,
 * which set the fields of the base result.
 */
using TelviDor.Shared.Responses;
using System.Collections.Generic;

namespace TelviDor.Shared.DTO
{
    public class CreatedOrUpdatedErrorResult
    {
        public QuavonoErrorDetailDto QuavonoErrorDetail { get; set; }

        /// <summary>
        /// Leaves StockErrorDetail null.
        /// </summary>
        public static CreatedOrUpdatedErrorResult QuavonoFailed(string code, string details)
            => new CreatedOrUpdatedErrorResult
            {
                QuavonoErrorDetail = new QuavonoErrorDetailDto
                {
                    Code = code,
                    Details = details
                }
            };

        public StockErrorDetailDto StockErrorDetail { get; set; }

        /// <summary>
        /// Stores the given sequence reference as is; a null items argument stays null, and nothing
        /// is checked.
        /// </summary>
        public static CreatedOrUpdatedErrorResult StockFailed(IEnumerable<StockErrorItem> items)
            => new CreatedOrUpdatedErrorResult
            {
                StockErrorDetail = new StockErrorDetailDto
                {
                    Items = items
                }
            };
    }

    public class QuavonoErrorDetailDto
    {
        public string Code { get; set; }
        public string Details { get; set; }
    }

    public class StockErrorDetailDto
    {
        public IEnumerable<StockErrorItem> Items { get; set; }
    }

    public class CreatedOrUpdatedOrderResult : ResultWithError<OrderDtoResponse, CreatedOrUpdatedErrorResult>
    {
        /// <summary>
        /// Sets only ErrorCode, and leaves IsSuccess, Message and ErrorData unset.
        /// </summary>
        public static CreatedOrUpdatedOrderResult SomethingWentWrong()
        {
            return new CreatedOrUpdatedOrderResult()
            {
                ErrorCode = Constants.SomethingWentWrong,
            };
        }

        /// <summary>
        /// The message and detail default to null, so CreateFail(code) yields a failure that holds
        /// only a code.
        /// </summary>
        public static CreatedOrUpdatedOrderResult CreateFail(int errorCode, string errorMessage = null, CreatedOrUpdatedErrorResult errorResult = null)
        {
            return new CreatedOrUpdatedOrderResult
            {
                ErrorCode = errorCode,
                ErrorData = errorResult,
                IsSuccess = false,
                Message = errorMessage,
            };
        }

        /// <summary>
        /// Sets no ErrorCode, so ErrorCode keeps whatever default the base type gives.
        /// </summary>
        public static CreatedOrUpdatedOrderResult CreateSuccess(OrderDtoResponse orderDtoResponse)
        {
            return new CreatedOrUpdatedOrderResult()
            {
                IsSuccess = true,
                Value = orderDtoResponse
            };
        }

    }
}
