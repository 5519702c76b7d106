/*
 * Declares the asynchronous receipt calls (sale, refund, duplicate printing and info lookup, each
 * given an auth string) plus SetBaseUri to set the address that the implementation's client uses.
 */
using System.Threading.Tasks;
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.Request;
using TelviDor.VCR.Models.Response;

namespace TelviDor.VCR.Interfaces
{
    public interface IVCRApiService
    {
        Task<SaleRecipeResponse> MakeReceiptSaleRequest(ReceiptSale receiptSale, string auth);
        Task<SaleRecipeResponse> MakeReceiptRefundRequest(ReceiptRefund receiptRefund, string auth);
        Task<RecipeDuplicateResponseModel> PrintChequeDuplicateRequest(RecipeDuplicateRequest request, string auth);
        Task<GetRecieptInfoResponse> GetReceiptInfo(string id, string receiptNo, string auth);
        void SetBaseUri(string baseUri);
    }
}
