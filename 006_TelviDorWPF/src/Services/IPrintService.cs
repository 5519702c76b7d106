/*
 * Declares one printing entry point per document kind: barcodes, orders, personal worker orders,
 * orders by type, food point, shift, overall and ingredient reports, warehouse state, payment
 * transactions and product barcodes. Each method takes the prepared data for its document. Only
 * the two order overloads are asynchronous.
 */
using TelviDor.Shared.DTO;
using TelviDor.Shared.Models;
using TelviDor.WPF.Models;
using TelviDor.WPF.Models.Infrastructure;
using TelviDor.WPF.PrinterView;
using TelviDor.WPF.PrinterView.Models;
using TelviDor.WPF.Stores;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TelviDor.WPF.Services
{
    public interface IPrintService
    {
        /// <summary>
        /// Unlike the other methods here, this one receives the printer name as an argument.
        /// </summary>
        void PrintBarCodes(string printerName,IEnumerable<OrderItemBarCodeModel> models);
        /// <summary>
        /// These overloads print an order either by its id or from a cart store, and both return a
        /// Task that callers can await.
        /// </summary>
        Task PrintOrder(int orderId);
        Task PrintOrder(CartOrderStore cart);
        void PrintPersonalWorkerOrder(PersonalWorkerOrderCartStore personalWorkerOrderCartStore);
        void PrintOrderByType(OrdersByTypePrintModel model);
        void PrintFoodPointReport(FoodPointReportPrintModel model);
        void PrintWorkerShiftReport(ReportWorkerShiftModel model);
        void PrintWorkerStartedShiftReport(ReportWorkerShiftModel model);
        void PrintOverallReport(ReportOverall reportOverall);
        void PrintIngredientsReport(ReportIngredeintPrint reportIngredeintPrint);
        void PrintWarehouseState(IEnumerable<UnionedWarehousesDto> unionedWarehousesDtos);
        void PrintPaymentTransaction(PaymentTransactionPrintModel paymentTransactionPrintModel);
        void PrintProductBarcode(PrintProductBarCodeParam printProductBarCodeParam);
    }
}
