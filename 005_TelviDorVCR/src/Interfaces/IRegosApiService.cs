/*
 * Contract for the Regos fiscal service covering status, receipt sale, refund, duplicate printing
 * and receipt lookup. Every one of these calls takes an auth string on each call, and SetBaseUri
 * sets the target address.
 */
using TelviDor.VCR.Models;
using TelviDor.VCR.Models.Request;
using TelviDor.VCR.Models.Response;
using System.Threading.Tasks;

namespace TelviDor.VCR.Interfaces
{
    public interface IRegosApiService
    {
        Task<bool> CheckStatus(string auth);

        Task<SaleRecipeResponse> MakeReceiptSaleRequest(ReceiptSale receiptSale, string auth);

        Task<SaleRecipeResponse> MakeReceiptRefundRequest(ReceiptRefund receiptRefund, string auth);

        Task<RecipeDuplicateResponseModel> PrintChequeDuplicateRequest(RecipeDuplicateRequest request, string auth);

        Task<GetRecieptInfoResponse> GetReceiptInfo(string id, string receiptNo, string auth);

        void SetBaseUri(string baseUri);
    }
}
