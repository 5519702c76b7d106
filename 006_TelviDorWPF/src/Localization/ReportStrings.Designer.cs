namespace TelviDor.WPF.Localization {
    using System;
    
    
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и т.д.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class ReportStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal ReportStrings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TelviDor.WPF.Localization.ReportStrings", typeof(ReportStrings).Assembly);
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
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Проценты долей ассортимента (вместе с границами).
        /// </summary>
        public static string Abc_GroupBoundsPercent {
            get {
                return ResourceManager.GetString("Abc_GroupBoundsPercent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Группы ассортимента.
        /// </summary>
        public static string Abc_GroupDistributionTitle {
            get {
                return ResourceManager.GetString("Abc_GroupDistributionTitle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Размер группы в %.
        /// </summary>
        public static string Abc_GroupSizePercent {
            get {
                return ResourceManager.GetString("Abc_GroupSizePercent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Распределение по ABC/XYZ.
        /// </summary>
        public static string ABCXYZVizualization {
            get {
                return ResourceManager.GetString("ABCXYZVizualization", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на О заказе.
        /// </summary>
        public static string AboutTheOrder {
            get {
                return ResourceManager.GetString("AboutTheOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на в целом.
        /// </summary>
        public static string AllInAll {
            get {
                return ResourceManager.GetString("AllInAll", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сумма.
        /// </summary>
        public static string Amount {
            get {
                return ResourceManager.GetString("Amount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сумма/Ед.
        /// </summary>
        public static string AmountUnitSum {
            get {
                return ResourceManager.GetString("AmountUnitSum", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сумма/Ед.
        /// </summary>
        public static string AmountUnitType {
            get {
                return ResourceManager.GetString("AmountUnitType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Средняя сумма счета.
        /// </summary>
        public static string AverageBill {
            get {
                return ResourceManager.GetString("AverageBill", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Среднее время доставки.
        /// </summary>
        public static string AverageDeliveryTime {
            get {
                return ResourceManager.GetString("AverageDeliveryTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Среднее затраченное время.
        /// </summary>
        public static string AverageElapsedTime {
            get {
                return ResourceManager.GetString("AverageElapsedTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Средняя Цена.
        /// </summary>
        public static string AveragePrice {
            get {
                return ResourceManager.GetString("AveragePrice", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Ø Цена.
        /// </summary>
        public static string AveragePriceShort {
            get {
                return ResourceManager.GetString("AveragePriceShort", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Среднее кол-во.
        /// </summary>
        public static string AverageQuantity {
            get {
                return ResourceManager.GetString("AverageQuantity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчет находится на стадии бета-тестирования. Возможны некорректные данные.
        /// </summary>
        public static string BetaVersion {
            get {
                return ResourceManager.GetString("BetaVersion", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По расходам/доходам.
        /// </summary>
        public static string ByExpenseIncomes {
            get {
                return ResourceManager.GetString("ByExpenseIncomes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По статусу.
        /// </summary>
        public static string ByStatus {
            get {
                return ResourceManager.GetString("ByStatus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кто отменил.
        /// </summary>
        public static string ByWhoCanceled {
            get {
                return ResourceManager.GetString("ByWhoCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кто закрыл.
        /// </summary>
        public static string ByWhoClosed {
            get {
                return ResourceManager.GetString("ByWhoClosed", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Причина отмены.
        /// </summary>
        public static string CancelReason {
            get {
                return ResourceManager.GetString("CancelReason", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В заказах учитывать также незакрытые заказы (в обработке).
        /// </summary>
        public static string CategoryFilter_IncludeNotClosedOrders {
            get {
                return ResourceManager.GetString("CategoryFilter_IncludeNotClosedOrders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кем закрылся.
        /// </summary>
        public static string ClosedBy {
            get {
                return ResourceManager.GetString("ClosedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Закрыть последнюю смену.
        /// </summary>
        public static string CloseLastShift {
            get {
                return ResourceManager.GetString("CloseLastShift", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Закрыть смену.
        /// </summary>
        public static string CloseShift {
            get {
                return ResourceManager.GetString("CloseShift", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заказ закончен в.
        /// </summary>
        public static string CompletedAt {
            get {
                return ResourceManager.GetString("CompletedAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кол-во употреблений.
        /// </summary>
        public static string ConsumeCount {
            get {
                return ResourceManager.GetString("ConsumeCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Себестоимость.
        /// </summary>
        public static string Cost {
            get {
                return ResourceManager.GetString("Cost", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Уплачено:.
        /// </summary>
        public static string CourierReport_Paid {
            get {
                return ResourceManager.GetString("CourierReport_Paid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Последний отчёт.
        /// </summary>
        public static string CourierReportLast {
            get {
                return ResourceManager.GetString("CourierReportLast", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заказы.
        /// </summary>
        public static string CourierReportOrders {
            get {
                return ResourceManager.GetString("CourierReportOrders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создан с.
        /// </summary>
        public static string CreatedFrom {
            get {
                return ResourceManager.GetString("CreatedFrom", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Информация о заказчике.
        /// </summary>
        public static string CustomerInfo {
            get {
                return ResourceManager.GetString("CustomerInfo", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на День.
        /// </summary>
        public static string Day {
            get {
                return ResourceManager.GetString("Day", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на День недели.
        /// </summary>
        public static string DayOfWeek {
            get {
                return ResourceManager.GetString("DayOfWeek", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчет по дебит/кредиту.
        /// </summary>
        public static string Debit_CreditReport {
            get {
                return ResourceManager.GetString("Debit_CreditReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Долг:.
        /// </summary>
        public static string DebtLabel {
            get {
                return ResourceManager.GetString("DebtLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расплаты по долгу.
        /// </summary>
        public static string DebtPayments {
            get {
                return ResourceManager.GetString("DebtPayments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доставка закончилась в.
        /// </summary>
        public static string DeliveryEndedAt {
            get {
                return ResourceManager.GetString("DeliveryEndedAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доставка началась в.
        /// </summary>
        public static string DeliveryStartedAt {
            get {
                return ResourceManager.GetString("DeliveryStartedAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время доставки.
        /// </summary>
        public static string DeliveryTime {
            get {
                return ResourceManager.GetString("DeliveryTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Скидки:.
        /// </summary>
        public static string DiscountsTotalLabel {
            get {
                return ResourceManager.GetString("DiscountsTotalLabel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доход/Прибыль.
        /// </summary>
        public static string Earning {
            get {
                return ResourceManager.GetString("Earning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доход полученный из закрытых заказов.
        /// </summary>
        public static string EarningsFromClosedOrders {
            get {
                return ResourceManager.GetString("EarningsFromClosedOrders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доход полученный из созданных заказов.
        /// </summary>
        public static string EarningsfromCreatedOrders {
            get {
                return ResourceManager.GetString("EarningsfromCreatedOrders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доход полученный из созданных блюд.
        /// </summary>
        public static string EarningsfromCreatedProducts {
            get {
                return ResourceManager.GetString("EarningsfromCreatedProducts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Затраченное время.
        /// </summary>
        public static string ElapsedTime {
            get {
                return ResourceManager.GetString("ElapsedTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на _с_{0:yyyy-MM-dd}_по_{1:yyyy-MM-dd}.
        /// </summary>
        public static string Excel_FileNamePeriodSuffix {
            get {
                return ResourceManager.GetString("Excel_FileNamePeriodSuffix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По категориям.
        /// </summary>
        public static string Excel_SheetByCategories {
            get {
                return ResourceManager.GetString("Excel_SheetByCategories", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По модификаторам.
        /// </summary>
        public static string Excel_SheetByModifiers {
            get {
                return ResourceManager.GetString("Excel_SheetByModifiers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По блюдам.
        /// </summary>
        public static string Excel_SheetByProducts {
            get {
                return ResourceManager.GetString("Excel_SheetByProducts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сгруппированные.
        /// </summary>
        public static string Excel_SheetGrouped {
            get {
                return ResourceManager.GetString("Excel_SheetGrouped", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на История доходов и расходов.
        /// </summary>
        public static string Excel_SheetIngredientHistory {
            get {
                return ResourceManager.GetString("Excel_SheetIngredientHistory", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По типам оплат.
        /// </summary>
        public static string Excel_SheetPayments {
            get {
                return ResourceManager.GetString("Excel_SheetPayments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сводный.
        /// </summary>
        public static string Excel_SheetSingle {
            get {
                return ResourceManager.GetString("Excel_SheetSingle", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По работникам.
        /// </summary>
        public static string Excel_SheetWorkers {
            get {
                return ResourceManager.GetString("Excel_SheetWorkers", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на _сумма.
        /// </summary>
        public static string Excel_SumSuffix {
            get {
                return ResourceManager.GetString("Excel_SumSuffix", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Итого:.
        /// </summary>
        public static string Excel_TotalAmount {
            get {
                return ResourceManager.GetString("Excel_TotalAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Итого:.
        /// </summary>
        public static string Excel_TotalQuantity {
            get {
                return ResourceManager.GetString("Excel_TotalQuantity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на excel позволяет формировать отчёты максимум за 31 день..
        /// </summary>
        public static string ExcelPeriodLimit31Days {
            get {
                return ResourceManager.GetString("ExcelPeriodLimit31Days", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Исключить заказы без обслуживания.
        /// </summary>
        public static string ExcludeOrdersWithoutServicePercent {
            get {
                return ResourceManager.GetString("ExcludeOrdersWithoutServicePercent", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Исключить WPO.
        /// </summary>
        public static string ExcludeWPO {
            get {
                return ResourceManager.GetString("ExcludeWPO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчет по доходам/расходам.
        /// </summary>
        public static string Expense_IncomeReport {
            get {
                return ResourceManager.GetString("Expense_IncomeReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внешний.
        /// </summary>
        public static string ExternalOrderType_External {
            get {
                return ResourceManager.GetString("ExternalOrderType_External", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Учитывать заказы по времени смены.
        /// </summary>
        public static string FilterByShiftOnly {
            get {
                return ResourceManager.GetString("FilterByShiftOnly", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Первоначальный способ оплаты.
        /// </summary>
        public static string FilterOriginPaymentType {
            get {
                return ResourceManager.GetString("FilterOriginPaymentType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Очки питания.
        /// </summary>
        public static string FoodPoints {
            get {
                return ResourceManager.GetString("FoodPoints", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Продуктовый отчет.
        /// </summary>
        public static string FoodReport {
            get {
                return ResourceManager.GetString("FoodReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сформировать Excel.
        /// </summary>
        public static string GenerateExcel {
            get {
                return ResourceManager.GetString("GenerateExcel", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчет_по_доходам.
        /// </summary>
        public static string IncomesReport_FileName {
            get {
                return ResourceManager.GetString("IncomesReport_FileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчет о доходах с продуктов.
        /// </summary>
        public static string IngredientsIncomeReport {
            get {
                return ResourceManager.GetString("IngredientsIncomeReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Интервалы.
        /// </summary>
        public static string Intervals {
            get {
                return ResourceManager.GetString("Intervals", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Долг расплачен.
        /// </summary>
        public static string IsDebtRepaid {
            get {
                return ResourceManager.GetString("IsDebtRepaid", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Расположение.
        /// </summary>
        public static string Location {
            get {
                return ResourceManager.GetString("Location", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кол-во убытков.
        /// </summary>
        public static string LossCount {
            get {
                return ResourceManager.GetString("LossCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Модификация.
        /// </summary>
        public static string Modification {
            get {
                return ResourceManager.GetString("Modification", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Месяц.
        /// </summary>
        public static string Month {
            get {
                return ResourceManager.GetString("Month", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Наименование ингредиента/блюда.
        /// </summary>
        public static string NameOfIngredient_SemiProduct {
            get {
                return ResourceManager.GetString("NameOfIngredient_SemiProduct", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Никто.
        /// </summary>
        public static string Nobody {
            get {
                return ResourceManager.GetString("Nobody", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Категория &quot;Без категории&quot; не выбрана.
        /// </summary>
        public static string NoOneCategorySelected {
            get {
                return ResourceManager.GetString("NoOneCategorySelected", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Количество чеков.
        /// </summary>
        public static string NumberOfChecks {
            get {
                return ResourceManager.GetString("NumberOfChecks", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Рабочая смена №.
        /// </summary>
        public static string NWorkerShift {
            get {
                return ResourceManager.GetString("NWorkerShift", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Только Фискал.
        /// </summary>
        public static string OnlyFiskal {
            get {
                return ResourceManager.GetString("OnlyFiskal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Заказ закончен.
        /// </summary>
        public static string OrderCompleted {
            get {
                return ResourceManager.GetString("OrderCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сумма заказов.
        /// </summary>
        public static string OrdersPaymentAmount {
            get {
                return ResourceManager.GetString("OrdersPaymentAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Оплата зауказов.
        /// </summary>
        public static string OrdersPayments {
            get {
                return ResourceManager.GetString("OrdersPayments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Вид заказов.
        /// </summary>
        public static string OrderTypes {
            get {
                return ResourceManager.GetString("OrderTypes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Тип оплаты.
        /// </summary>
        public static string OtherPayment {
            get {
                return ResourceManager.GetString("OtherPayment", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на (возврат).
        /// </summary>
        public static string PaymentDetail_ReturnArrow {
            get {
                return ResourceManager.GetString("PaymentDetail_ReturnArrow", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По дате создания.
        /// </summary>
        public static string PreOrderFilter_ByCreatedAt {
            get {
                return ResourceManager.GetString("PreOrderFilter_ByCreatedAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По дате заброни.
        /// </summary>
        public static string PreOrderFilter_ByReservedAt {
            get {
                return ResourceManager.GetString("PreOrderFilter_ByReservedAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По типу клиента.
        /// </summary>
        public static string PreOrderFilter_ByType {
            get {
                return ResourceManager.GetString("PreOrderFilter_ByType", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Печать.
        /// </summary>
        public static string PrintAction {
            get {
                return ResourceManager.GetString("PrintAction", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчет по коэффициентам бюд.
        /// </summary>
        public static string ProductRatioReport {
            get {
                return ResourceManager.GetString("ProductRatioReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доход/Прибыль.
        /// </summary>
        public static string Profit {
            get {
                return ResourceManager.GetString("Profit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на История дебит/кредит (от поставщика).
        /// </summary>
        public static string ProviderExcelDebitCredit {
            get {
                return ResourceManager.GetString("ProviderExcelDebitCredit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кол-во проданных.
        /// </summary>
        public static string QuantitySold {
            get {
                return ResourceManager.GetString("QuantitySold", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на таблицы бронирования со статусом &quot;ожидается&quot; не в счет..
        /// </summary>
        public static string QuavonoPendingNotCounted {
            get {
                return ResourceManager.GetString("QuavonoPendingNotCounted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Принимаем.
        /// </summary>
        public static string Recieve {
            get {
                return ResourceManager.GetString("Recieve", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Принятый.
        /// </summary>
        public static string Recieved {
            get {
                return ResourceManager.GetString("Recieved", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В 1 ед..
        /// </summary>
        public static string RecipeExcel_GrossInUnit {
            get {
                return ResourceManager.GetString("RecipeExcel_GrossInUnit", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Brutto (кг).
        /// </summary>
        public static string RecipeExcel_GrossWeightKg {
            get {
                return ResourceManager.GetString("RecipeExcel_GrossWeightKg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Netto (кг).
        /// </summary>
        public static string RecipeExcel_NetWeightKg {
            get {
                return ResourceManager.GetString("RecipeExcel_NetWeightKg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Norma (кг).
        /// </summary>
        public static string RecipeExcel_NormKg {
            get {
                return ResourceManager.GetString("RecipeExcel_NormKg", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Технологические карты.
        /// </summary>
        public static string RecipeExcel_SheetProducts {
            get {
                return ResourceManager.GetString("RecipeExcel_SheetProducts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Полуфабрикаты.
        /// </summary>
        public static string RecipeExcel_SheetSemiProducts {
            get {
                return ResourceManager.GetString("RecipeExcel_SheetSemiProducts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Выход (гр.).
        /// </summary>
        public static string RecipeExcel_YieldWeight {
            get {
                return ResourceManager.GetString("RecipeExcel_YieldWeight", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Остаток на конец.
        /// </summary>
        public static string RemainderAtTheEnd {
            get {
                return ResourceManager.GetString("RemainderAtTheEnd", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сумма отмененных доставок.
        /// </summary>
        public static string ReportCanceled_CanceledDeliveryAmount {
            get {
                return ResourceManager.GetString("ReportCanceled_CanceledDeliveryAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сумма отмененных блюд.
        /// </summary>
        public static string ReportCanceled_CanceledItemsAmount {
            get {
                return ResourceManager.GetString("ReportCanceled_CanceledItemsAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сумма отмен. обслуж..
        /// </summary>
        public static string ReportCanceled_CanceledTableServiceAmount {
            get {
                return ResourceManager.GetString("ReportCanceled_CanceledTableServiceAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возврат сум..
        /// </summary>
        public static string ReportCategory_ReturnAmount {
            get {
                return ResourceManager.GetString("ReportCategory_ReturnAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возврат кол-во.
        /// </summary>
        public static string ReportCategory_ReturnQty {
            get {
                return ResourceManager.GetString("ReportCategory_ReturnQty", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на внимание! возврата не учитаны в процентах. т.е. если были возвраты то.
        /// </summary>
        public static string ReportCategory_Warning {
            get {
                return ResourceManager.GetString("ReportCategory_Warning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Дата.
        /// </summary>
        public static string ReportDate {
            get {
                return ResourceManager.GetString("ReportDate", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ингредиент.
        /// </summary>
        public static string ReportIngredient {
            get {
                return ResourceManager.GetString("ReportIngredient", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчет о заказах и продуктах, по которым были отмены.
        /// </summary>
        public static string ReportOnCanceledOrdersAndProducts {
            get {
                return ResourceManager.GetString("ReportOnCanceledOrdersAndProducts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчет о сменах кассиров .
        /// </summary>
        public static string ReportOnCashierShifts {
            get {
                return ResourceManager.GetString("ReportOnCashierShifts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчет о блюдах категорией &quot;{0}&quot;.
        /// </summary>
        public static string ReportOnCategoryDishes {
            get {
                return ResourceManager.GetString("ReportOnCategoryDishes", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Бонус.
        /// </summary>
        public static string ReportOrder_Bonus {
            get {
                return ResourceManager.GetString("ReportOrder_Bonus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кол-во отмен.
        /// </summary>
        public static string ReportOrder_CanceledCount {
            get {
                return ResourceManager.GetString("ReportOrder_CanceledCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фискал.
        /// </summary>
        public static string ReportOrder_Fiskal {
            get {
                return ResourceManager.GetString("ReportOrder_Fiskal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Создан через терминал.
        /// </summary>
        public static string ReportOrderDetail_CreatedFromTerminal {
            get {
                return ResourceManager.GetString("ReportOrderDetail_CreatedFromTerminal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Последний раз изменен через терминал.
        /// </summary>
        public static string ReportOrderDetail_LastUpdatedFromTerminal {
            get {
                return ResourceManager.GetString("ReportOrderDetail_LastUpdatedFromTerminal", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Название меню.
        /// </summary>
        public static string ReportOrderDetail_Menu {
            get {
                return ResourceManager.GetString("ReportOrderDetail_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Объединенные столы.
        /// </summary>
        public static string ReportOrderDetail_UnionedTablesNames {
            get {
                return ResourceManager.GetString("ReportOrderDetail_UnionedTablesNames", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внешнее имя.
        /// </summary>
        public static string ReportOrderFilter_ExternalName {
            get {
                return ResourceManager.GetString("ReportOrderFilter_ExternalName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Внешний заказ.
        /// </summary>
        public static string ReportOrderFilter_ExternalOrder {
            get {
                return ResourceManager.GetString("ReportOrderFilter_ExternalOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Меню.
        /// </summary>
        public static string ReportOrderFilter_Menu {
            get {
                return ResourceManager.GetString("ReportOrderFilter_Menu", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на С бонусом.
        /// </summary>
        public static string ReportOrderFilter_WithBonus {
            get {
                return ResourceManager.GetString("ReportOrderFilter_WithBonus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Со скидкой.
        /// </summary>
        public static string ReportOrderFilter_WithDiscount {
            get {
                return ResourceManager.GetString("ReportOrderFilter_WithDiscount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчет_по_заказам.
        /// </summary>
        public static string ReportOrders_FileName {
            get {
                return ResourceManager.GetString("ReportOrders_FileName", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на отмененные.
        /// </summary>
        public static string ReportOrderStatusCanceled {
            get {
                return ResourceManager.GetString("ReportOrderStatusCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Закрыт.
        /// </summary>
        public static string ReportOrderStatusCompleted {
            get {
                return ResourceManager.GetString("ReportOrderStatusCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Долг.
        /// </summary>
        public static string ReportOrderStatusDebt {
            get {
                return ResourceManager.GetString("ReportOrderStatusDebt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открытые.
        /// </summary>
        public static string ReportOrderStatusOpened {
            get {
                return ResourceManager.GetString("ReportOrderStatusOpened", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Долг оплачен.
        /// </summary>
        public static string ReportOrderStatusPayedDebt {
            get {
                return ResourceManager.GetString("ReportOrderStatusPayedDebt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Бонусы.
        /// </summary>
        public static string ReportOverall_Bonus {
            get {
                return ResourceManager.GetString("ReportOverall_Bonus", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Последние смены.
        /// </summary>
        public static string ReportOverall_ByLastShifts {
            get {
                return ResourceManager.GetString("ReportOverall_ByLastShifts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сумма отмен.
        /// </summary>
        public static string ReportOverall_CanceledAmount {
            get {
                return ResourceManager.GetString("ReportOverall_CanceledAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Фискал.
        /// </summary>
        public static string ReportOverall_FiskalAmount {
            get {
                return ResourceManager.GetString("ReportOverall_FiskalAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Общий доход.
        /// </summary>
        public static string ReportOverall_Income {
            get {
                return ResourceManager.GetString("ReportOverall_Income", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открытие заказы сум..
        /// </summary>
        public static string ReportOverall_OpenedOrdersAmount {
            get {
                return ResourceManager.GetString("ReportOverall_OpenedOrdersAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кол-во заказов.
        /// </summary>
        public static string ReportOverall_OrdersCount {
            get {
                return ResourceManager.GetString("ReportOverall_OrdersCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сумма заказов.
        /// </summary>
        public static string ReportOverall_OrdersPaymentAmount {
            get {
                return ResourceManager.GetString("ReportOverall_OrdersPaymentAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Общий расход.
        /// </summary>
        public static string ReportOverall_Outcome {
            get {
                return ResourceManager.GetString("ReportOverall_Outcome", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возврат предоплаты.
        /// </summary>
        public static string ReportOverall_PrepaymentReturn {
            get {
                return ResourceManager.GetString("ReportOverall_PrepaymentReturn", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По предоплатам.
        /// </summary>
        public static string ReportOverall_PrepaymentsAmount {
            get {
                return ResourceManager.GetString("ReportOverall_PrepaymentsAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доход от блюд.
        /// </summary>
        public static string ReportOverall_ProductsRevenue {
            get {
                return ResourceManager.GetString("ReportOverall_ProductsRevenue", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сумма обслуживания.
        /// </summary>
        public static string ReportOverall_ServiceAmount {
            get {
                return ResourceManager.GetString("ReportOverall_ServiceAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время закрытия смены.
        /// </summary>
        public static string ReportOverall_ShiftClosedAt {
            get {
                return ResourceManager.GetString("ReportOverall_ShiftClosedAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Время открытия смены.
        /// </summary>
        public static string ReportOverall_ShiftCreatedAt {
            get {
                return ResourceManager.GetString("ReportOverall_ShiftCreatedAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кол-во гостей.
        /// </summary>
        public static string ReportOverall_TotalGuests {
            get {
                return ResourceManager.GetString("ReportOverall_TotalGuests", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Всего заказов.
        /// </summary>
        public static string ReportOverall_TotalPaymentsAmount {
            get {
                return ResourceManager.GetString("ReportOverall_TotalPaymentsAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на С примененными фильтрами.
        /// </summary>
        public static string ReportOverall_WithFilter {
            get {
                return ResourceManager.GetString("ReportOverall_WithFilter", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Номер счета.
        /// </summary>
        public static string ReportPayment_PersonalOrder {
            get {
                return ResourceManager.GetString("ReportPayment_PersonalOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кол-во гостей.
        /// </summary>
        public static string ReportPaymentDetailView_GuestCount {
            get {
                return ResourceManager.GetString("ReportPaymentDetailView_GuestCount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Предоплаты брони.
        /// </summary>
        public static string ReportPaymentType_PreOrderPrepayments {
            get {
                return ResourceManager.GetString("ReportPaymentType_PreOrderPrepayments", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отмененные.
        /// </summary>
        public static string ReportPreOrderPerTimeCanceled {
            get {
                return ResourceManager.GetString("ReportPreOrderPerTimeCanceled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обработанный.
        /// </summary>
        public static string ReportPreOrderPerTimeCompleted {
            get {
                return ResourceManager.GetString("ReportPreOrderPerTimeCompleted", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В ожидании.
        /// </summary>
        public static string ReportPreOrderPerTimeWaiting {
            get {
                return ResourceManager.GetString("ReportPreOrderPerTimeWaiting", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на В заказах есть еда на вынос..
        /// </summary>
        public static string ReportWorker_OrderItemTakeawayWarning {
            get {
                return ResourceManager.GetString("ReportWorker_OrderItemTakeawayWarning", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Учитывать официанта для (не)начисляемых бюд.
        /// </summary>
        public static string ReportWorkerIncludePercentProduct {
            get {
                return ResourceManager.GetString("ReportWorkerIncludePercentProduct", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Возврат.
        /// </summary>
        public static string Returned {
            get {
                return ResourceManager.GetString("Returned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Доход(сом).
        /// </summary>
        public static string RevenueAmount {
            get {
                return ResourceManager.GetString("RevenueAmount", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кол-во.
        /// </summary>
        public static string RevenueQuantity {
            get {
                return ResourceManager.GetString("RevenueQuantity", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Закрытие.
        /// </summary>
        public static string ShiftClosedBy {
            get {
                return ResourceManager.GetString("ShiftClosedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Открытие.
        /// </summary>
        public static string ShiftOpenedBy {
            get {
                return ResourceManager.GetString("ShiftOpenedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на По сменам.
        /// </summary>
        public static string ShiftReport {
            get {
                return ResourceManager.GetString("ShiftReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Начать в.
        /// </summary>
        public static string StartedAt {
            get {
                return ResourceManager.GetString("StartedAt", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Остановили.
        /// </summary>
        public static string StoppedBy {
            get {
                return ResourceManager.GetString("StoppedBy", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Стол отчета.
        /// </summary>
        public static string TableReport {
            get {
                return ResourceManager.GetString("TableReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Столы/На вынос/Доставка/Зал.
        /// </summary>
        public static string Tables_TakeAway_Deliver_Hall {
            get {
                return ResourceManager.GetString("Tables_TakeAway_Deliver_Hall", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Топ 5 блюд.
        /// </summary>
        public static string Top5SoldProducts {
            get {
                return ResourceManager.GetString("Top5SoldProducts", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Карта.
        /// </summary>
        public static string TotalCard {
            get {
                return ResourceManager.GetString("TotalCard", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Наличными.
        /// </summary>
        public static string TotalCash {
            get {
                return ResourceManager.GetString("TotalCash", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Общее затраченное время.
        /// </summary>
        public static string TotalElapsedTime {
            get {
                return ResourceManager.GetString("TotalElapsedTime", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Общий расход:.
        /// </summary>
        public static string TotalExpense {
            get {
                return ResourceManager.GetString("TotalExpense", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Всего заказов.
        /// </summary>
        public static string TotalOrders {
            get {
                return ResourceManager.GetString("TotalOrders", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Обслуживание.
        /// </summary>
        public static string TotalService {
            get {
                return ResourceManager.GetString("TotalService", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Кому назначен.
        /// </summary>
        public static string ToWhomItIsAssigned {
            get {
                return ResourceManager.GetString("ToWhomItIsAssigned", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Был ли отменен заказ.
        /// </summary>
        public static string WasTheOrderCancelled {
            get {
                return ResourceManager.GetString("WasTheOrderCancelled", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на ФИО.
        /// </summary>
        public static string WorkerFIO {
            get {
                return ResourceManager.GetString("WorkerFIO", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Отчет по сменам (комиссия/оклад).
        /// </summary>
        public static string WorkerReport {
            get {
                return ResourceManager.GetString("WorkerReport", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Является официантом в заказе.
        /// </summary>
        public static string WorkerReport_BeingWaiterToOrder {
            get {
                return ResourceManager.GetString("WorkerReport_BeingWaiterToOrder", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Сумма с заказа одного продукта.
        /// </summary>
        public static string WorkerReport_TotalFromOrderItem {
            get {
                return ResourceManager.GetString("WorkerReport_TotalFromOrderItem", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Начисление официанта (сумма чистой оплаты).
        /// </summary>
        public static string WorkerReport_WaiterSalary {
            get {
                return ResourceManager.GetString("WorkerReport_WaiterSalary", resourceCulture);
            }
        }
        
        /// <summary>
        ///   Ищет локализованную строку, похожую на Распределение товаров по XYZ.
        /// </summary>
        public static string XYZVariation {
            get {
                return ResourceManager.GetString("XYZVariation", resourceCulture);
            }
        }
    }
}
