namespace TelviDor.WPF.Localization {
    /// <summary>
    ///   Класс ресурса со строгой типизацией для поиска локализованных строк и пр.
    /// </summary>
    // Этот класс создан автоматически классом StronglyTypedResourceBuilder
    // с помощью такого средства, как ResGen или Visual Studio.
    // Чтобы добавить или удалить член, измените файл .ResX и снова запустите ResGen
    // с параметром /str или перестройте свой проект VS.
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class WarehouseStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal WarehouseStrings() {
        }
        
        /// <summary>
        ///   Возвращает кэшированный экземпляр ResourceManager, использованный этим классом.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TelviDor.WPF.Localization.WarehouseStrings", typeof(WarehouseStrings).Assembly);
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
        
        public static string AcceptedAt {
            get {
                return ResourceManager.GetString("AcceptedAt", resourceCulture);
            }
        }
        
        public static string AcceptedBy {
            get {
                return ResourceManager.GetString("AcceptedBy", resourceCulture);
            }
        }
        
        public static string ActualQuantity {
            get {
                return ResourceManager.GetString("ActualQuantity", resourceCulture);
            }
        }
        
        public static string AverageSelfPrice {
            get {
                return ResourceManager.GetString("AverageSelfPrice", resourceCulture);
            }
        }
        
        public static string CancelCreatedRecordForSemiProducts {
            get {
                return ResourceManager.GetString("CancelCreatedRecordForSemiProducts", resourceCulture);
            }
        }
        
        public static string CancelIncome {
            get {
                return ResourceManager.GetString("CancelIncome", resourceCulture);
            }
        }
        
        public static string CancelTransactionTitle {
            get {
                return ResourceManager.GetString("CancelTransactionTitle", resourceCulture);
            }
        }
        
        public static string CancelWriteoff {
            get {
                return ResourceManager.GetString("CancelWriteoff", resourceCulture);
            }
        }
        
        public static string CapitalizeToWarehouse {
            get {
                return ResourceManager.GetString("CapitalizeToWarehouse", resourceCulture);
            }
        }
        
        public static string Clear {
            get {
                return ResourceManager.GetString("Clear", resourceCulture);
            }
        }
        
        public static string ClearingTitle {
            get {
                return ResourceManager.GetString("ClearingTitle", resourceCulture);
            }
        }
        
        public static string ConfirmCancelDocument {
            get {
                return ResourceManager.GetString("ConfirmCancelDocument", resourceCulture);
            }
        }
        
        public static string ConfirmCancelTransaction {
            get {
                return ResourceManager.GetString("ConfirmCancelTransaction", resourceCulture);
            }
        }
        
        public static string ConfirmClearList {
            get {
                return ResourceManager.GetString("ConfirmClearList", resourceCulture);
            }
        }
        
        public static string CreateDocument {
            get {
                return ResourceManager.GetString("CreateDocument", resourceCulture);
            }
        }
        
        public static string CreateIngredientCategory {
            get {
                return ResourceManager.GetString("CreateIngredientCategory", resourceCulture);
            }
        }
        
        public static string CreatingIngredient {
            get {
                return ResourceManager.GetString("CreatingIngredient", resourceCulture);
            }
        }
        
        public static string CreatingProvider {
            get {
                return ResourceManager.GetString("CreatingProvider", resourceCulture);
            }
        }
        
        public static string CreatingSemiProduct {
            get {
                return ResourceManager.GetString("CreatingSemiProduct", resourceCulture);
            }
        }
        
        public static string CreatingUnitType {
            get {
                return ResourceManager.GetString("CreatingUnitType", resourceCulture);
            }
        }
        
        public static string CreatingWarehouse {
            get {
                return ResourceManager.GetString("CreatingWarehouse", resourceCulture);
            }
        }
        
        public static string DateCreatedModified {
            get {
                return ResourceManager.GetString("DateCreatedModified", resourceCulture);
            }
        }
        
        public static string DebitCreditFileName {
            get {
                return ResourceManager.GetString("DebitCreditFileName", resourceCulture);
            }
        }
        
        public static string DebitCreditTitle {
            get {
                return ResourceManager.GetString("DebitCreditTitle", resourceCulture);
            }
        }
        
        public static string DeletingIngredient {
            get {
                return ResourceManager.GetString("DeletingIngredient", resourceCulture);
            }
        }
        
        public static string EditingIngredient {
            get {
                return ResourceManager.GetString("EditingIngredient", resourceCulture);
            }
        }
        
        public static string EditingSemiProduct {
            get {
                return ResourceManager.GetString("EditingSemiProduct", resourceCulture);
            }
        }
        
        public static string EditingUnitType {
            get {
                return ResourceManager.GetString("EditingUnitType", resourceCulture);
            }
        }
        
        public static string EditingWarehouse {
            get {
                return ResourceManager.GetString("EditingWarehouse", resourceCulture);
            }
        }
        
        public static string FromWarehouse {
            get {
                return ResourceManager.GetString("FromWarehouse", resourceCulture);
            }
        }
        
        public static string IncomeDate {
            get {
                return ResourceManager.GetString("IncomeDate", resourceCulture);
            }
        }
        
        public static string Ingredient_Barcode {
            get {
                return ResourceManager.GetString("Ingredient_Barcode", resourceCulture);
            }
        }
        
        public static string Ingredient_CalculateFromRecipe {
            get {
                return ResourceManager.GetString("Ingredient_CalculateFromRecipe", resourceCulture);
            }
        }
        
        public static string Ingredient_Density {
            get {
                return ResourceManager.GetString("Ingredient_Density", resourceCulture);
            }
        }
        
        public static string Ingredient_TareWeightKg {
            get {
                return ResourceManager.GetString("Ingredient_TareWeightKg", resourceCulture);
            }
        }
        
        public static string Ingredient_UnitShort {
            get {
                return ResourceManager.GetString("Ingredient_UnitShort", resourceCulture);
            }
        }
        
        public static string Ingredient_UnitsPerTare {
            get {
                return ResourceManager.GetString("Ingredient_UnitsPerTare", resourceCulture);
            }
        }
        
        public static string Ingredient_UsageInRecipesTitle {
            get {
                return ResourceManager.GetString("Ingredient_UsageInRecipesTitle", resourceCulture);
            }
        }
        
        public static string Ingredient_WeightWithTareKg {
            get {
                return ResourceManager.GetString("Ingredient_WeightWithTareKg", resourceCulture);
            }
        }
        
        public static string Ingredient_WeigthForOneKG {
            get {
                return ResourceManager.GetString("Ingredient_WeigthForOneKG", resourceCulture);
            }
        }
        
        public static string IngredientHasIncomeItem {
            get {
                return ResourceManager.GetString("IngredientHasIncomeItem", resourceCulture);
            }
        }
        
        public static string IngredientHasIngredientCreationRelations {
            get {
                return ResourceManager.GetString("IngredientHasIngredientCreationRelations", resourceCulture);
            }
        }
        
        public static string IngredientHasInventoryRelations {
            get {
                return ResourceManager.GetString("IngredientHasInventoryRelations", resourceCulture);
            }
        }
        
        public static string IngredientHasMovementItemRelations {
            get {
                return ResourceManager.GetString("IngredientHasMovementItemRelations", resourceCulture);
            }
        }
        
        public static string IngredientHasRecipeItemRelations {
            get {
                return ResourceManager.GetString("IngredientHasRecipeItemRelations", resourceCulture);
            }
        }
        
        public static string IngredientHasRelations {
            get {
                return ResourceManager.GetString("IngredientHasRelations", resourceCulture);
            }
        }
        
        public static string IngredientHasWarehouseRelations {
            get {
                return ResourceManager.GetString("IngredientHasWarehouseRelations", resourceCulture);
            }
        }
        
        public static string IngredientHasWriteoffRelations {
            get {
                return ResourceManager.GetString("IngredientHasWriteoffRelations", resourceCulture);
            }
        }
        
        public static string IngredientMaximumPrice {
            get {
                return ResourceManager.GetString("IngredientMaximumPrice", resourceCulture);
            }
        }
        
        public static string IngredientPacking {
            get {
                return ResourceManager.GetString("IngredientPacking", resourceCulture);
            }
        }
        
        public static string IngredientPackings {
            get {
                return ResourceManager.GetString("IngredientPackings", resourceCulture);
            }
        }
        
        public static string IngredientTitle {
            get {
                return ResourceManager.GetString("IngredientTitle", resourceCulture);
            }
        }
        
        public static string Inventory_InvalidNumberFormat {
            get {
                return ResourceManager.GetString("Inventory_InvalidNumberFormat", resourceCulture);
            }
        }
        
        public static string Inventory_SaveAndAccept {
            get {
                return ResourceManager.GetString("Inventory_SaveAndAccept", resourceCulture);
            }
        }
        
        public static string InventoryInformation {
            get {
                return ResourceManager.GetString("InventoryInformation", resourceCulture);
            }
        }
        
        public static string InventoryList {
            get {
                return ResourceManager.GetString("InventoryList", resourceCulture);
            }
        }
        
        public static string Invoice {
            get {
                return ResourceManager.GetString("Invoice", resourceCulture);
            }
        }
        
        public static string InWarehouse {
            get {
                return ResourceManager.GetString("InWarehouse", resourceCulture);
            }
        }
        
        public static string IssueAmount {
            get {
                return ResourceManager.GetString("IssueAmount", resourceCulture);
            }
        }
        
        public static string IssuingMoneyToSupplier {
            get {
                return ResourceManager.GetString("IssuingMoneyToSupplier", resourceCulture);
            }
        }
        
        public static string LastIncomedAt {
            get {
                return ResourceManager.GetString("LastIncomedAt", resourceCulture);
            }
        }
        
        public static string LastUpdate {
            get {
                return ResourceManager.GetString("LastUpdate", resourceCulture);
            }
        }
        
        public static string ListIsEmpty {
            get {
                return ResourceManager.GetString("ListIsEmpty", resourceCulture);
            }
        }
        
        public static string ListOfRetiredIngredients {
            get {
                return ResourceManager.GetString("ListOfRetiredIngredients", resourceCulture);
            }
        }
        
        public static string MinimumStockBalance {
            get {
                return ResourceManager.GetString("MinimumStockBalance", resourceCulture);
            }
        }
        
        public static string Modifier {
            get {
                return ResourceManager.GetString("Modifier", resourceCulture);
            }
        }
        
        public static string Movements {
            get {
                return ResourceManager.GetString("Movements", resourceCulture);
            }
        }
        
        public static string Organization {
            get {
                return ResourceManager.GetString("Organization", resourceCulture);
            }
        }
        
        public static string PortionYield {
            get {
                return ResourceManager.GetString("PortionYield", resourceCulture);
            }
        }
        
        public static string PrescriptionExpense {
            get {
                return ResourceManager.GetString("PrescriptionExpense", resourceCulture);
            }
        }
        
        public static string PriceForOneUnit {
            get {
                return ResourceManager.GetString("PriceForOneUnit", resourceCulture);
            }
        }
        
        public static string PrintingSettings {
            get {
                return ResourceManager.GetString("PrintingSettings", resourceCulture);
            }
        }
        
        public static string ProductAndModifier {
            get {
                return ResourceManager.GetString("ProductAndModifier", resourceCulture);
            }
        }
        
        public static string ProviderDetailPayments {
            get {
                return ResourceManager.GetString("ProviderDetailPayments", resourceCulture);
            }
        }
        
        public static string ProviderPayment_IssueDate {
            get {
                return ResourceManager.GetString("ProviderPayment_IssueDate", resourceCulture);
            }
        }
        
        public static string QuantityInUnitType {
            get {
                return ResourceManager.GetString("QuantityInUnitType", resourceCulture);
            }
        }
        
        public static string Recipe {
            get {
                return ResourceManager.GetString("Recipe", resourceCulture);
            }
        }
        
        public static string Recipe_CalculationMethod {
            get {
                return ResourceManager.GetString("Recipe_CalculationMethod", resourceCulture);
            }
        }
        
        public static string Recipe_CalculationMethod_LeftToRight {
            get {
                return ResourceManager.GetString("Recipe_CalculationMethod_LeftToRight", resourceCulture);
            }
        }
        
        public static string Recipe_CalculationMethod_RightToLeft {
            get {
                return ResourceManager.GetString("Recipe_CalculationMethod_RightToLeft", resourceCulture);
            }
        }
        
        public static string Recipe_WriteoffMethod {
            get {
                return ResourceManager.GetString("Recipe_WriteoffMethod", resourceCulture);
            }
        }
        
        public static string RecipeAverageSelfPrice {
            get {
                return ResourceManager.GetString("RecipeAverageSelfPrice", resourceCulture);
            }
        }
        
        public static string RecipeColdLoss {
            get {
                return ResourceManager.GetString("RecipeColdLoss", resourceCulture);
            }
        }
        
        public static string RecipeExcel_ReplaceSemiProducts {
            get {
                return ResourceManager.GetString("RecipeExcel_ReplaceSemiProducts", resourceCulture);
            }
        }
        
        public static string RecipeGross {
            get {
                return ResourceManager.GetString("RecipeGross", resourceCulture);
            }
        }
        
        public static string RecipeHotLoss {
            get {
                return ResourceManager.GetString("RecipeHotLoss", resourceCulture);
            }
        }
        
        public static string RecipeNet {
            get {
                return ResourceManager.GetString("RecipeNet", resourceCulture);
            }
        }
        
        public static string RecipeQuantityInPackage {
            get {
                return ResourceManager.GetString("RecipeQuantityInPackage", resourceCulture);
            }
        }
        
        public static string RecipeTotalYield {
            get {
                return ResourceManager.GetString("RecipeTotalYield", resourceCulture);
            }
        }
        
        public static string RemovePackaging {
            get {
                return ResourceManager.GetString("RemovePackaging", resourceCulture);
            }
        }
        
        public static string Requisites {
            get {
                return ResourceManager.GetString("Requisites", resourceCulture);
            }
        }
        
        public static string SearchByIngredientTitle {
            get {
                return ResourceManager.GetString("SearchByIngredientTitle", resourceCulture);
            }
        }
        
        public static string SearchBySemiProduct {
            get {
                return ResourceManager.GetString("SearchBySemiProduct", resourceCulture);
            }
        }
        
        public static string SelectIngredient {
            get {
                return ResourceManager.GetString("SelectIngredient", resourceCulture);
            }
        }
        
        public static string SelectIngredients {
            get {
                return ResourceManager.GetString("SelectIngredients", resourceCulture);
            }
        }
        
        public static string SelectSemiProducts {
            get {
                return ResourceManager.GetString("SelectSemiProducts", resourceCulture);
            }
        }
        
        public static string SelfPricePerUnit {
            get {
                return ResourceManager.GetString("SelfPricePerUnit", resourceCulture);
            }
        }
        
        public static string SelfPricePerUnitTotal {
            get {
                return ResourceManager.GetString("SelfPricePerUnitTotal", resourceCulture);
            }
        }
        
        public static string SemiProductComposition {
            get {
                return ResourceManager.GetString("SemiProductComposition", resourceCulture);
            }
        }
        
        public static string SemiProductCreation_NotFound {
            get {
                return ResourceManager.GetString("SemiProductCreation_NotFound", resourceCulture);
            }
        }
        
        public static string SemiProductFinalExpense {
            get {
                return ResourceManager.GetString("SemiProductFinalExpense", resourceCulture);
            }
        }
        
        public static string SemiProducts {
            get {
                return ResourceManager.GetString("SemiProducts", resourceCulture);
            }
        }
        
        public static string SemiProductSaveAndTake {
            get {
                return ResourceManager.GetString("SemiProductSaveAndTake", resourceCulture);
            }
        }
        
        public static string SemiProductsList {
            get {
                return ResourceManager.GetString("SemiProductsList", resourceCulture);
            }
        }
        
        public static string SemiProductTotalQuantity {
            get {
                return ResourceManager.GetString("SemiProductTotalQuantity", resourceCulture);
            }
        }
        
        public static string StopList_ConfirmGoBackUnsaved {
            get {
                return ResourceManager.GetString("StopList_ConfirmGoBackUnsaved", resourceCulture);
            }
        }
        
        public static string SyncData_LoadIngredients {
            get {
                return ResourceManager.GetString("SyncData_LoadIngredients", resourceCulture);
            }
        }
        
        public static string SyncData_LoadRecipes {
            get {
                return ResourceManager.GetString("SyncData_LoadRecipes", resourceCulture);
            }
        }
        
        public static string SyncData_LoadUnits {
            get {
                return ResourceManager.GetString("SyncData_LoadUnits", resourceCulture);
            }
        }
        
        public static string TakeInventory {
            get {
                return ResourceManager.GetString("TakeInventory", resourceCulture);
            }
        }
        
        public static string ToWarehouse {
            get {
                return ResourceManager.GetString("ToWarehouse", resourceCulture);
            }
        }
        
        public static string TransactionsQuantity {
            get {
                return ResourceManager.GetString("TransactionsQuantity", resourceCulture);
            }
        }
        
        public static string TypeIngredientName {
            get {
                return ResourceManager.GetString("TypeIngredientName", resourceCulture);
            }
        }
        
        public static string UpdateIngredientCategory {
            get {
                return ResourceManager.GetString("UpdateIngredientCategory", resourceCulture);
            }
        }
        
        public static string UpdateProductStopListView_InfinityRemainder {
            get {
                return ResourceManager.GetString("UpdateProductStopListView_InfinityRemainder", resourceCulture);
            }
        }
        
        public static string UpdateProductStopListView_Product {
            get {
                return ResourceManager.GetString("UpdateProductStopListView_Product", resourceCulture);
            }
        }
        
        public static string UpdateProductStopListView_Remainder {
            get {
                return ResourceManager.GetString("UpdateProductStopListView_Remainder", resourceCulture);
            }
        }
        
        public static string UpdatingProvider {
            get {
                return ResourceManager.GetString("UpdatingProvider", resourceCulture);
            }
        }
        
        public static string UseScalesForInventory {
            get {
                return ResourceManager.GetString("UseScalesForInventory", resourceCulture);
            }
        }
        
        public static string WarehouseLimits {
            get {
                return ResourceManager.GetString("WarehouseLimits", resourceCulture);
            }
        }
        
        public static string WarehouseState {
            get {
                return ResourceManager.GetString("WarehouseState", resourceCulture);
            }
        }
        
        public static string WarehouseWriteOff {
            get {
                return ResourceManager.GetString("WarehouseWriteOff", resourceCulture);
            }
        }
        
        public static string WithoutProvider {
            get {
                return ResourceManager.GetString("WithoutProvider", resourceCulture);
            }
        }
        
        public static string WriteCodeForDelete {
            get {
                return ResourceManager.GetString("WriteCodeForDelete", resourceCulture);
            }
        }
        
        public static string WriteoffListView_Writeoff {
            get {
                return ResourceManager.GetString("WriteoffListView_Writeoff", resourceCulture);
            }
        }
        
        public static string WriteoffListView_WriteoffByProduct {
            get {
                return ResourceManager.GetString("WriteoffListView_WriteoffByProduct", resourceCulture);
            }
        }
    }
}
