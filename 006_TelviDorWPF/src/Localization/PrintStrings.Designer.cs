namespace TelviDor.WPF.Localization {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.п.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class PrintStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal PrintStrings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TelviDor.WPF.Localization.PrintStrings", typeof(PrintStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Перезаписывает свойство CurrentUICulture текущего потока для всех
        ///   обращений к ресурсу с помощью этого класса ресурса со строгой типизацией.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string Accepted {
            get {
                return ResourceManager.GetString("Accepted", resourceCulture);
            }
        }
        
        public static string AcceptedBy {
            get {
                return ResourceManager.GetString("AcceptedBy", resourceCulture);
            }
        }
        
        public static string AccountTypeCollection {
            get {
                return ResourceManager.GetString("AccountTypeCollection", resourceCulture);
            }
        }
        
        public static string Address {
            get {
                return ResourceManager.GetString("Address", resourceCulture);
            }
        }
        
        public static string AmountDebPaid {
            get {
                return ResourceManager.GetString("AmountDebPaid", resourceCulture);
            }
        }
        
        public static string AverageBill {
            get {
                return ResourceManager.GetString("AverageBill", resourceCulture);
            }
        }
        
        public static string BranchLabel {
            get {
                return ResourceManager.GetString("BranchLabel", resourceCulture);
            }
        }
        
        public static string Canceled {
            get {
                return ResourceManager.GetString("Canceled", resourceCulture);
            }
        }
        
        public static string CanceledAt {
            get {
                return ResourceManager.GetString("CanceledAt", resourceCulture);
            }
        }
        
        public static string CanceledProducts {
            get {
                return ResourceManager.GetString("CanceledProducts", resourceCulture);
            }
        }
        
        public static string Card {
            get {
                return ResourceManager.GetString("Card", resourceCulture);
            }
        }
        
        public static string Cash {
            get {
                return ResourceManager.GetString("Cash", resourceCulture);
            }
        }
        
        public static string CashAfterClosedShift {
            get {
                return ResourceManager.GetString("CashAfterClosedShift", resourceCulture);
            }
        }
        
        public static string CashBeforeOpeningShift {
            get {
                return ResourceManager.GetString("CashBeforeOpeningShift", resourceCulture);
            }
        }
        
        public static string Cashier {
            get {
                return ResourceManager.GetString("Cashier", resourceCulture);
            }
        }
        
        public static string CashierLabel {
            get {
                return ResourceManager.GetString("CashierLabel", resourceCulture);
            }
        }
        
        public static string Change {
            get {
                return ResourceManager.GetString("Change", resourceCulture);
            }
        }
        
        public static string Cheque_AddressComment {
            get {
                return ResourceManager.GetString("Cheque_AddressComment", resourceCulture);
            }
        }
        
        public static string Cheque_Bonus {
            get {
                return ResourceManager.GetString("Cheque_Bonus", resourceCulture);
            }
        }
        
        public static string Cheque_Entrance {
            get {
                return ResourceManager.GetString("Cheque_Entrance", resourceCulture);
            }
        }
        
        public static string Cheque_FlatNumber {
            get {
                return ResourceManager.GetString("Cheque_FlatNumber", resourceCulture);
            }
        }
        
        public static string Cheque_FloorNumber {
            get {
                return ResourceManager.GetString("Cheque_FloorNumber", resourceCulture);
            }
        }
        
        public static string Cheque_Total {
            get {
                return ResourceManager.GetString("Cheque_Total", resourceCulture);
            }
        }
        
        public static string ChequePrint_TotalDebtAmount {
            get {
                return ResourceManager.GetString("ChequePrint_TotalDebtAmount", resourceCulture);
            }
        }
        
        public static string Comment {
            get {
                return ResourceManager.GetString("Comment", resourceCulture);
            }
        }
        
        public static string CommentLabel {
            get {
                return ResourceManager.GetString("CommentLabel", resourceCulture);
            }
        }
        
        public static string CommentsLabel {
            get {
                return ResourceManager.GetString("CommentsLabel", resourceCulture);
            }
        }
        
        public static string Count {
            get {
                return ResourceManager.GetString("Count", resourceCulture);
            }
        }
        
        public static string Created {
            get {
                return ResourceManager.GetString("Created", resourceCulture);
            }
        }
        
        public static string CreatedAtLabel {
            get {
                return ResourceManager.GetString("CreatedAtLabel", resourceCulture);
            }
        }
        
        public static string CurrentWarehouseStatus {
            get {
                return ResourceManager.GetString("CurrentWarehouseStatus", resourceCulture);
            }
        }
        
        public static string Date {
            get {
                return ResourceManager.GetString("Date", resourceCulture);
            }
        }
        
        public static string DateFromLabel {
            get {
                return ResourceManager.GetString("DateFromLabel", resourceCulture);
            }
        }
        
        public static string DateToLabel {
            get {
                return ResourceManager.GetString("DateToLabel", resourceCulture);
            }
        }
        
        public static string Debt {
            get {
                return ResourceManager.GetString("Debt", resourceCulture);
            }
        }
        
        public static string DebtAmount {
            get {
                return ResourceManager.GetString("DebtAmount", resourceCulture);
            }
        }
        
        public static string DebtPayments {
            get {
                return ResourceManager.GetString("DebtPayments", resourceCulture);
            }
        }
        
        public static string Deliver {
            get {
                return ResourceManager.GetString("Deliver", resourceCulture);
            }
        }
        
        public static string DeliverPrice {
            get {
                return ResourceManager.GetString("DeliverPrice", resourceCulture);
            }
        }
        
        public static string DeliveryAmount {
            get {
                return ResourceManager.GetString("DeliveryAmount", resourceCulture);
            }
        }
        
        public static string Discount {
            get {
                return ResourceManager.GetString("Discount", resourceCulture);
            }
        }
        
        public static string DiscountLabel {
            get {
                return ResourceManager.GetString("DiscountLabel", resourceCulture);
            }
        }
        
        public static string DocumentNumber {
            get {
                return ResourceManager.GetString("DocumentNumber", resourceCulture);
            }
        }
        
        public static string Expense {
            get {
                return ResourceManager.GetString("Expense", resourceCulture);
            }
        }
        
        public static string FinalReport {
            get {
                return ResourceManager.GetString("FinalReport", resourceCulture);
            }
        }
        
        public static string Fiscal_Sale {
            get {
                return ResourceManager.GetString("Fiscal_Sale", resourceCulture);
            }
        }
        
        public static string FiscalPrintOwnerType {
            get {
                return ResourceManager.GetString("FiscalPrintOwnerType", resourceCulture);
            }
        }
        
        public static string FiskalPayments {
            get {
                return ResourceManager.GetString("FiskalPayments", resourceCulture);
            }
        }
        
        public static string FiskalPrint_CardType {
            get {
                return ResourceManager.GetString("FiskalPrint_CardType", resourceCulture);
            }
        }
        
        public static string FiskalPrint_CardTypeCorporate {
            get {
                return ResourceManager.GetString("FiskalPrint_CardTypeCorporate", resourceCulture);
            }
        }
        
        public static string FiskalPrint_CardTypePrivate {
            get {
                return ResourceManager.GetString("FiskalPrint_CardTypePrivate", resourceCulture);
            }
        }
        
        public static string FiskalQrcode {
            get {
                return ResourceManager.GetString("FiskalQrcode", resourceCulture);
            }
        }
        
        public static string FiskalRefund {
            get {
                return ResourceManager.GetString("FiskalRefund", resourceCulture);
            }
        }
        
        public static string Food {
            get {
                return ResourceManager.GetString("Food", resourceCulture);
            }
        }
        
        public static string FoodReport {
            get {
                return ResourceManager.GetString("FoodReport", resourceCulture);
            }
        }
        
        public static string From {
            get {
                return ResourceManager.GetString("From", resourceCulture);
            }
        }
        
        public static string IcpsAndBarcode {
            get {
                return ResourceManager.GetString("IcpsAndBarcode", resourceCulture);
            }
        }
        
        public static string Income {
            get {
                return ResourceManager.GetString("Income", resourceCulture);
            }
        }
        
        public static string IncomeDate {
            get {
                return ResourceManager.GetString("IncomeDate", resourceCulture);
            }
        }
        
        public static string InformationAboutShift {
            get {
                return ResourceManager.GetString("InformationAboutShift", resourceCulture);
            }
        }
        
        public static string INN {
            get {
                return ResourceManager.GetString("INN", resourceCulture);
            }
        }
        
        public static string ItemTotal {
            get {
                return ResourceManager.GetString("ItemTotal", resourceCulture);
            }
        }
        
        public static string LabelPrint {
            get {
                return ResourceManager.GetString("LabelPrint", resourceCulture);
            }
        }
        
        public static string MinTime {
            get {
                return ResourceManager.GetString("MinTime", resourceCulture);
            }
        }
        
        public static string MovementInfo {
            get {
                return ResourceManager.GetString("MovementInfo", resourceCulture);
            }
        }
        
        public static string Name {
            get {
                return ResourceManager.GetString("Name", resourceCulture);
            }
        }
        
        public static string Order {
            get {
                return ResourceManager.GetString("Order", resourceCulture);
            }
        }
        
        public static string OrderCount {
            get {
                return ResourceManager.GetString("OrderCount", resourceCulture);
            }
        }
        
        public static string OrderNumberIsInQueue {
            get {
                return ResourceManager.GetString("OrderNumberIsInQueue", resourceCulture);
            }
        }
        
        public static string OrderPayed {
            get {
                return ResourceManager.GetString("OrderPayed", resourceCulture);
            }
        }
        
        public static string OrderType {
            get {
                return ResourceManager.GetString("OrderType", resourceCulture);
            }
        }
        
        public static string OrderTypeReport {
            get {
                return ResourceManager.GetString("OrderTypeReport", resourceCulture);
            }
        }
        
        public static string OrderTypes {
            get {
                return ResourceManager.GetString("OrderTypes", resourceCulture);
            }
        }
        
        public static string OtherPayment {
            get {
                return ResourceManager.GetString("OtherPayment", resourceCulture);
            }
        }
        
        public static string Outcome {
            get {
                return ResourceManager.GetString("Outcome", resourceCulture);
            }
        }
        
        public static string PersonalOrder_For {
            get {
                return ResourceManager.GetString("PersonalOrder_For", resourceCulture);
            }
        }
        
        public static string PersonalOrder_OrderNumber {
            get {
                return ResourceManager.GetString("PersonalOrder_OrderNumber", resourceCulture);
            }
        }
        
        public static string PhoneNumber {
            get {
                return ResourceManager.GetString("PhoneNumber", resourceCulture);
            }
        }
        
        public static string Precheque {
            get {
                return ResourceManager.GetString("Precheque", resourceCulture);
            }
        }
        
        public static string PreOrderPrintView_PrePayment {
            get {
                return ResourceManager.GetString("PreOrderPrintView_PrePayment", resourceCulture);
            }
        }
        
        public static string PreOrderPrintView_RemainingToPay {
            get {
                return ResourceManager.GetString("PreOrderPrintView_RemainingToPay", resourceCulture);
            }
        }
        
        public static string PrePayment {
            get {
                return ResourceManager.GetString("PrePayment", resourceCulture);
            }
        }
        
        public static string PrePayments {
            get {
                return ResourceManager.GetString("PrePayments", resourceCulture);
            }
        }
        
        public static string Price {
            get {
                return ResourceManager.GetString("Price", resourceCulture);
            }
        }
        
        public static string PrintPosition_ModifierLine {
            get {
                return ResourceManager.GetString("PrintPosition_ModifierLine", resourceCulture);
            }
        }
        
        public static string PrintView_GuestsCount {
            get {
                return ResourceManager.GetString("PrintView_GuestsCount", resourceCulture);
            }
        }
        
        public static string Products {
            get {
                return ResourceManager.GetString("Products", resourceCulture);
            }
        }
        
        public static string Provider {
            get {
                return ResourceManager.GetString("Provider", resourceCulture);
            }
        }
        
        public static string RbyWorkers {
            get {
                return ResourceManager.GetString("RbyWorkers", resourceCulture);
            }
        }
        
        public static string Refunds {
            get {
                return ResourceManager.GetString("Refunds", resourceCulture);
            }
        }
        
        public static string ReportByBranches {
            get {
                return ResourceManager.GetString("ReportByBranches", resourceCulture);
            }
        }
        
        public static string ReportIngredient {
            get {
                return ResourceManager.GetString("ReportIngredient", resourceCulture);
            }
        }
        
        public static string ReportOnCanceledOrdersAndProducts {
            get {
                return ResourceManager.GetString("ReportOnCanceledOrdersAndProducts", resourceCulture);
            }
        }
        
        public static string ReportOverall_CanceledAmount {
            get {
                return ResourceManager.GetString("ReportOverall_CanceledAmount", resourceCulture);
            }
        }
        
        public static string ReportOverall_Income {
            get {
                return ResourceManager.GetString("ReportOverall_Income", resourceCulture);
            }
        }
        
        public static string ReportOverall_OrdersCount {
            get {
                return ResourceManager.GetString("ReportOverall_OrdersCount", resourceCulture);
            }
        }
        
        public static string ReportOverall_OrdersPaymentAmount {
            get {
                return ResourceManager.GetString("ReportOverall_OrdersPaymentAmount", resourceCulture);
            }
        }
        
        public static string ReportOverall_Outcome {
            get {
                return ResourceManager.GetString("ReportOverall_Outcome", resourceCulture);
            }
        }
        
        public static string ReportOverall_PrepaymentReturn {
            get {
                return ResourceManager.GetString("ReportOverall_PrepaymentReturn", resourceCulture);
            }
        }
        
        public static string ReportOverall_PrepaymentsAmount {
            get {
                return ResourceManager.GetString("ReportOverall_PrepaymentsAmount", resourceCulture);
            }
        }
        
        public static string ReportOverall_ProductsRevenue {
            get {
                return ResourceManager.GetString("ReportOverall_ProductsRevenue", resourceCulture);
            }
        }
        
        public static string ReportOverall_SelfPrices {
            get {
                return ResourceManager.GetString("ReportOverall_SelfPrices", resourceCulture);
            }
        }
        
        public static string ReportOverall_ServiceAmount {
            get {
                return ResourceManager.GetString("ReportOverall_ServiceAmount", resourceCulture);
            }
        }
        
        public static string ReportOverall_TotalPaymentsAmount {
            get {
                return ResourceManager.GetString("ReportOverall_TotalPaymentsAmount", resourceCulture);
            }
        }
        
        public static string ReportOverallPrint_OrderPayments {
            get {
                return ResourceManager.GetString("ReportOverallPrint_OrderPayments", resourceCulture);
            }
        }
        
        public static string ReservedAt {
            get {
                return ResourceManager.GetString("ReservedAt", resourceCulture);
            }
        }
        
        public static string ReturnTotal {
            get {
                return ResourceManager.GetString("ReturnTotal", resourceCulture);
            }
        }
        
        public static string Sales {
            get {
                return ResourceManager.GetString("Sales", resourceCulture);
            }
        }
        
        public static string SampleChequeComment {
            get {
                return ResourceManager.GetString("SampleChequeComment", resourceCulture);
            }
        }
        
        public static string Service {
            get {
                return ResourceManager.GetString("Service", resourceCulture);
            }
        }
        
        public static string ServiceItem {
            get {
                return ResourceManager.GetString("ServiceItem", resourceCulture);
            }
        }
        
        public static string ShiftClosingDate {
            get {
                return ResourceManager.GetString("ShiftClosingDate", resourceCulture);
            }
        }
        
        public static string ShiftData_Bonus {
            get {
                return ResourceManager.GetString("ShiftData_Bonus", resourceCulture);
            }
        }
        
        public static string ShiftNumber {
            get {
                return ResourceManager.GetString("ShiftNumber", resourceCulture);
            }
        }
        
        public static string ShiftOpeningDate {
            get {
                return ResourceManager.GetString("ShiftOpeningDate", resourceCulture);
            }
        }
        
        public static string ShiftOverall_GuestCount {
            get {
                return ResourceManager.GetString("ShiftOverall_GuestCount", resourceCulture);
            }
        }
        
        public static string ShiftState_Closed {
            get {
                return ResourceManager.GetString("ShiftState_Closed", resourceCulture);
            }
        }
        
        public static string ShiftState_Opened {
            get {
                return ResourceManager.GetString("ShiftState_Opened", resourceCulture);
            }
        }
        
        public static string Status {
            get {
                return ResourceManager.GetString("Status", resourceCulture);
            }
        }
        
        public static string Table {
            get {
                return ResourceManager.GetString("Table", resourceCulture);
            }
        }
        
        public static string TakeAway {
            get {
                return ResourceManager.GetString("TakeAway", resourceCulture);
            }
        }
        
        public static string To {
            get {
                return ResourceManager.GetString("To", resourceCulture);
            }
        }
        
        public static string Top5SoldProducts {
            get {
                return ResourceManager.GetString("Top5SoldProducts", resourceCulture);
            }
        }
        
        public static string Total {
            get {
                return ResourceManager.GetString("Total", resourceCulture);
            }
        }
        
        public static string TotalCancel {
            get {
                return ResourceManager.GetString("TotalCancel", resourceCulture);
            }
        }
        
        public static string TotalLabel {
            get {
                return ResourceManager.GetString("TotalLabel", resourceCulture);
            }
        }
        
        public static string TotalRefundCard {
            get {
                return ResourceManager.GetString("TotalRefundCard", resourceCulture);
            }
        }
        
        public static string TotalRefundCash {
            get {
                return ResourceManager.GetString("TotalRefundCash", resourceCulture);
            }
        }
        
        public static string TotalRefundCount {
            get {
                return ResourceManager.GetString("TotalRefundCount", resourceCulture);
            }
        }
        
        public static string TotalRefundVAT {
            get {
                return ResourceManager.GetString("TotalRefundVAT", resourceCulture);
            }
        }
        
        public static string TotalSaleCard {
            get {
                return ResourceManager.GetString("TotalSaleCard", resourceCulture);
            }
        }
        
        public static string TotalSaleCash {
            get {
                return ResourceManager.GetString("TotalSaleCash", resourceCulture);
            }
        }
        
        public static string TotalSaleCount {
            get {
                return ResourceManager.GetString("TotalSaleCount", resourceCulture);
            }
        }
        
        public static string TotalSaleVAT {
            get {
                return ResourceManager.GetString("TotalSaleVAT", resourceCulture);
            }
        }
        
        public static string TotalService {
            get {
                return ResourceManager.GetString("TotalService", resourceCulture);
            }
        }
        
        public static string TotalToPay {
            get {
                return ResourceManager.GetString("TotalToPay", resourceCulture);
            }
        }
        
        public static string TotalToPayLabel {
            get {
                return ResourceManager.GetString("TotalToPayLabel", resourceCulture);
            }
        }
        
        public static string ToTheDoor {
            get {
                return ResourceManager.GetString("ToTheDoor", resourceCulture);
            }
        }
        
        public static string TransactionDetails {
            get {
                return ResourceManager.GetString("TransactionDetails", resourceCulture);
            }
        }
        
        public static string Type {
            get {
                return ResourceManager.GetString("Type", resourceCulture);
            }
        }
        
        public static string VATPrint {
            get {
                return ResourceManager.GetString("VATPrint", resourceCulture);
            }
        }
        
        public static string Waiter {
            get {
                return ResourceManager.GetString("Waiter", resourceCulture);
            }
        }
        
        public static string Warehouse {
            get {
                return ResourceManager.GetString("Warehouse", resourceCulture);
            }
        }
        
        public static string WithoutProvider {
            get {
                return ResourceManager.GetString("WithoutProvider", resourceCulture);
            }
        }
        
        public static string Worker {
            get {
                return ResourceManager.GetString("Worker", resourceCulture);
            }
        }
        
        public static string WorkerReportPrint_Salaray {
            get {
                return ResourceManager.GetString("WorkerReportPrint_Salaray", resourceCulture);
            }
        }
        
        public static string WorkerReportPrint_SalaryOnlyTable {
            get {
                return ResourceManager.GetString("WorkerReportPrint_SalaryOnlyTable", resourceCulture);
            }
        }
        
        public static string WorkerReportPrint_TotalAll {
            get {
                return ResourceManager.GetString("WorkerReportPrint_TotalAll", resourceCulture);
            }
        }
        
        public static string WorkerReportPrint_TotalOnlyTable {
            get {
                return ResourceManager.GetString("WorkerReportPrint_TotalOnlyTable", resourceCulture);
            }
        }
        
        public static string ZReportCloseTime {
            get {
                return ResourceManager.GetString("ZReportCloseTime", resourceCulture);
            }
        }
        
        public static string ZReportOpenTime {
            get {
                return ResourceManager.GetString("ZReportOpenTime", resourceCulture);
            }
        }
    }
}
