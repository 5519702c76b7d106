/*
 * Result objects for VCR operations. VCRResponse carries either a success payload or an error code
 * and message, and derives its Success flag from whether the payload is set. VCRSuccessResponse
 * holds the fiscal receipt details. VCRResponseMin is a smaller result with an explicit Success
 * flag and a shift id.
 */
using System.Collections.Generic;

namespace TelviDor.WebApi.Services.VCR
{
    public class VCRResponse
    {
        public IEnumerable<string> ErrorData { get; set; }
        public string Error { get; set; }
        public int ErrorCode { get; set; }
        
        /// <summary>
        /// Derived, not stored. Responses built by Offline or ExternalError have no payload and so
        /// report false, and assigning SuccessResponse alone makes a response successful.
        /// </summary>
        public bool Success => SuccessResponse != null;
        public VCRSuccessResponse SuccessResponse { get; set; }
        
        public static VCRResponse CreateSuccess(VCRSuccessResponse response)
        {
            return new VCRResponse
            {
                SuccessResponse = response
            };
        }

        public static VCRResponse Offline(string message) => new VCRResponse
        {
            ErrorCode = TelviDor.Shared.Constants.VCRIsOffline,
            Error = message
        };
        
        /// <summary>
        /// Sets only the code; Error stays null.
        /// </summary>
        public static VCRResponse ExternalError() => new VCRResponse
        {
            ErrorCode = TelviDor.Shared.Constants.ExternalServerError
        };
    }

    public class VCRSuccessResponse
    {
        /// <summary>
        /// Id is not set here and stays null unless assigned later. DataJson is optional and
        /// defaults to null.
        /// </summary>
        public VCRSuccessResponse(
            string terminalId,
            string fiscalSign,
            string responseId,
            string recipeNumber,
            string qrCodeURL,
            string qrPath,
            string dateTime,
            string dataJson = null)
        {
            QrCodeURL = qrCodeURL;
            QrPath = qrPath;
            TerminalId = terminalId;
            FiscalSign = fiscalSign;
            ResponseId = responseId;
            RecipeNumber = recipeNumber;
            DateTime = dateTime;
            DataJson = dataJson;
        }

        public string Id { get; set; }
        public string QrCodeURL { get; set; }
        public string QrPath { get; set; }
        public string TerminalId { get; set; }
        public string FiscalSign { get; set; }
        public string ResponseId { get; set; }
        public string RecipeNumber { get; set; }
        public string DateTime { get; set; }
        public string DataJson { get; set; }
    }

    public class VCRResponseMin
    {
        public bool Success { get; set; }
        public int ErrorCode { get; set; }
        public string Error { get; set; }
        public int ShiftId { get; set; }
    }
}
