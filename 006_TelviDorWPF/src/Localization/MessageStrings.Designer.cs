namespace TelviDor.WPF.Localization {
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "4.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    public class MessageStrings {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal MessageStrings() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("TelviDor.WPF.Localization.MessageStrings", typeof(MessageStrings).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        public static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        public static string ActiveShiftDoesntExist {
            get {
                return ResourceManager.GetString("ActiveShiftDoesntExist", resourceCulture);
            }
        }
        
        public static string EvnovikLoyaltyError_CustomerNotFound {
            get {
                return ResourceManager.GetString("EvnovikLoyaltyError_CustomerNotFound", resourceCulture);
            }
        }
        
        public static string EvnovikLoyaltyError_DailyDebitLimitAmount {
            get {
                return ResourceManager.GetString("EvnovikLoyaltyError_DailyDebitLimitAmount", resourceCulture);
            }
        }
        
        public static string EvnovikLoyaltyError_DailyDebitLimitChequeCount {
            get {
                return ResourceManager.GetString("EvnovikLoyaltyError_DailyDebitLimitChequeCount", resourceCulture);
            }
        }
        
        public static string EvnovikLoyaltyError_HoldExpired {
            get {
                return ResourceManager.GetString("EvnovikLoyaltyError_HoldExpired", resourceCulture);
            }
        }
        
        public static string EvnovikLoyaltyError_HoldInProgress {
            get {
                return ResourceManager.GetString("EvnovikLoyaltyError_HoldInProgress", resourceCulture);
            }
        }
        
        public static string EvnovikLoyaltyError_HoldNotFound {
            get {
                return ResourceManager.GetString("EvnovikLoyaltyError_HoldNotFound", resourceCulture);
            }
        }
        
        public static string EvnovikLoyaltyError_InvalidOrderType {
            get {
                return ResourceManager.GetString("EvnovikLoyaltyError_InvalidOrderType", resourceCulture);
            }
        }
        
        public static string EvnovikLoyaltyError_InvalidPaymentMethod {
            get {
                return ResourceManager.GetString("EvnovikLoyaltyError_InvalidPaymentMethod", resourceCulture);
            }
        }
        
        public static string EvnovikLoyaltyError_MinOrderAmountForRedeem {
            get {
                return ResourceManager.GetString("EvnovikLoyaltyError_MinOrderAmountForRedeem", resourceCulture);
            }
        }
        
        public static string EvnovikLoyaltyError_NotConfigured {
            get {
                return ResourceManager.GetString("EvnovikLoyaltyError_NotConfigured", resourceCulture);
            }
        }
        
        public static string EvnovikLoyaltyError_NotEnoughPoints {
            get {
                return ResourceManager.GetString("EvnovikLoyaltyError_NotEnoughPoints", resourceCulture);
            }
        }
        
        public static string EvnovikLoyaltyError_OrderAlreadyBeenProcessed {
            get {
                return ResourceManager.GetString("EvnovikLoyaltyError_OrderAlreadyBeenProcessed", resourceCulture);
            }
        }
        
        public static string AreYouSureCancelQuavonoPayment {
            get {
                return ResourceManager.GetString("AreYouSureCancelQuavonoPayment", resourceCulture);
            }
        }
        
        public static string AreYouSureCancelQuavonoPayment_PaymentConvertedToCash {
            get {
                return ResourceManager.GetString("AreYouSureCancelQuavonoPayment_PaymentConvertedToCash", resourceCulture);
            }
        }
        
        public static string AreYouSureToDeleteTheEntry {
            get {
                return ResourceManager.GetString("AreYouSureToDeleteTheEntry", resourceCulture);
            }
        }
        
        public static string AreYouSureToRemoveThePaidDebt {
            get {
                return ResourceManager.GetString("AreYouSureToRemoveThePaidDebt", resourceCulture);
            }
        }
        
        public static string AreYouSureYouWantToCancelYourOrder {
            get {
                return ResourceManager.GetString("AreYouSureYouWantToCancelYourOrder", resourceCulture);
            }
        }
        
        public static string AreYouSureYouWantToCompleteYourOrder {
            get {
                return ResourceManager.GetString("AreYouSureYouWantToCompleteYourOrder", resourceCulture);
            }
        }
        
        public static string CannotCompleteOrderWithDebtTotalCardAndCash {
            get {
                return ResourceManager.GetString("CannotCompleteOrderWithDebtTotalCardAndCash", resourceCulture);
            }
        }
        
        public static string CannotCreateCashbackOrder {
            get {
                return ResourceManager.GetString("CannotCreateCashbackOrder", resourceCulture);
            }
        }
        
        public static string CannotCreateNewShiftPreviousOneIsOpened {
            get {
                return ResourceManager.GetString("CannotCreateNewShiftPreviousOneIsOpened", resourceCulture);
            }
        }
        
        public static string CannotCreateWorkerWithWorkerPersonalType {
            get {
                return ResourceManager.GetString("CannotCreateWorkerWithWorkerPersonalType", resourceCulture);
            }
        }
        
        public static string CannotOnpenMoreThanOneShift {
            get {
                return ResourceManager.GetString("CannotOnpenMoreThanOneShift", resourceCulture);
            }
        }
        
        public static string CategoryDirectionMismatch {
            get {
                return ResourceManager.GetString("CategoryDirectionMismatch", resourceCulture);
            }
        }
        
        public static string ChangeIsGreaterThanCashPayment {
            get {
                return ResourceManager.GetString("ChangeIsGreaterThanCashPayment", resourceCulture);
            }
        }
        
        public static string ClientVersionInvalid {
            get {
                return ResourceManager.GetString("ClientVersionInvalid", resourceCulture);
            }
        }
        
        public static string CompletedOrderRestoreRestrictionHoursExceeded {
            get {
                return ResourceManager.GetString("CompletedOrderRestoreRestrictionHoursExceeded", resourceCulture);
            }
        }
        
        public static string CurrentShiftAlreadyHasFiscalId {
            get {
                return ResourceManager.GetString("CurrentShiftAlreadyHasFiscalId", resourceCulture);
            }
        }
        
        public static string DateError {
            get {
                return ResourceManager.GetString("DateError", resourceCulture);
            }
        }
        
        public static string EntityCanceled {
            get {
                return ResourceManager.GetString("EntityCanceled", resourceCulture);
            }
        }
        
        public static string EntityNotFound {
            get {
                return ResourceManager.GetString("EntityNotFound", resourceCulture);
            }
        }
        
        public static string Error_CannotCloseEmptyZReport {
            get {
                return ResourceManager.GetString("Error_CannotCloseEmptyZReport", resourceCulture);
            }
        }
        
        public static string Error_CannotCloseShiftItHasBeenAlreadyClosed {
            get {
                return ResourceManager.GetString("Error_CannotCloseShiftItHasBeenAlreadyClosed", resourceCulture);
            }
        }
        
        public static string Error_CannotSplitOrderOrderHasService {
            get {
                return ResourceManager.GetString("Error_CannotSplitOrderOrderHasService", resourceCulture);
            }
        }
        
        public static string Error_CannotUpdateCurrentInventory {
            get {
                return ResourceManager.GetString("Error_CannotUpdateCurrentInventory", resourceCulture);
            }
        }
        
        public static string Error_CompanyTinNotFound {
            get {
                return ResourceManager.GetString("Error_CompanyTinNotFound", resourceCulture);
            }
        }
        
        public static string Error_ConcurrencyConflict_Common {
            get {
                return ResourceManager.GetString("Error_ConcurrencyConflict_Common", resourceCulture);
            }
        }
        
        public static string Error_ConcurrencyConflict_OrderItem {
            get {
                return ResourceManager.GetString("Error_ConcurrencyConflict_OrderItem", resourceCulture);
            }
        }
        
        public static string Error_CurrentOrderIsFiskalAndCannotBeUpdated {
            get {
                return ResourceManager.GetString("Error_CurrentOrderIsFiskalAndCannotBeUpdated", resourceCulture);
            }
        }
        
        public static string Error_CurrentShiftDoesntContainsFiskalId {
            get {
                return ResourceManager.GetString("Error_CurrentShiftDoesntContainsFiskalId", resourceCulture);
            }
        }
        
        public static string Error_CustomerPhoneNumberAlreadyExist {
            get {
                return ResourceManager.GetString("Error_CustomerPhoneNumberAlreadyExist", resourceCulture);
            }
        }
        
        public static string Error_ForbiddenChangeProductGroupId {
            get {
                return ResourceManager.GetString("Error_ForbiddenChangeProductGroupId", resourceCulture);
            }
        }
        
        public static string Error_IcpsCodeIsInvalid {
            get {
                return ResourceManager.GetString("Error_IcpsCodeIsInvalid", resourceCulture);
            }
        }
        
        public static string Error_InsufficientProductStock {
            get {
                return ResourceManager.GetString("Error_InsufficientProductStock", resourceCulture);
            }
        }
        
        public static string Error_IntervalDoenstHaveCompletedDate {
            get {
                return ResourceManager.GetString("Error_IntervalDoenstHaveCompletedDate", resourceCulture);
            }
        }
        
        public static string Error_InvalidLabel {
            get {
                return ResourceManager.GetString("Error_InvalidLabel", resourceCulture);
            }
        }
        
        public static string Error_LabelDoesntBelongYou {
            get {
                return ResourceManager.GetString("Error_LabelDoesntBelongYou", resourceCulture);
            }
        }
        
        public static string Error_LabelDoesntMatchIcps {
            get {
                return ResourceManager.GetString("Error_LabelDoesntMatchIcps", resourceCulture);
            }
        }
        
        public static string Error_LabelIsProccessing {
            get {
                return ResourceManager.GetString("Error_LabelIsProccessing", resourceCulture);
            }
        }
        
        public static string Error_LabelOutofSale {
            get {
                return ResourceManager.GetString("Error_LabelOutofSale", resourceCulture);
            }
        }
        
        public static string Error_LabelsExist {
            get {
                return ResourceManager.GetString("Error_LabelsExist", resourceCulture);
            }
        }
        
        public static string Error_LabelsLenghtDoesntMatchItemQty {
            get {
                return ResourceManager.GetString("Error_LabelsLenghtDoesntMatchItemQty", resourceCulture);
            }
        }
        
        public static string Error_MarkingValidationFailed {
            get {
                return ResourceManager.GetString("Error_MarkingValidationFailed", resourceCulture);
            }
        }
        
        public static string Error_MaxDeviceLimitReachedException {
            get {
                return ResourceManager.GetString("Error_MaxDeviceLimitReachedException", resourceCulture);
            }
        }
        
        public static string Error_MaxKDSDeviceLimitReachedException {
            get {
                return ResourceManager.GetString("Error_MaxKDSDeviceLimitReachedException", resourceCulture);
            }
        }
        
        public static string Error_OfflineAccessError {
            get {
                return ResourceManager.GetString("Error_OfflineAccessError", resourceCulture);
            }
        }
        
        public static string Error_OpenZReport {
            get {
                return ResourceManager.GetString("Error_OpenZReport", resourceCulture);
            }
        }
        
        public static string Error_OrderServiceIsStartedState {
            get {
                return ResourceManager.GetString("Error_OrderServiceIsStartedState", resourceCulture);
            }
        }
        
        public static string Error_OrderTotal_IsNotEqualsToPayments {
            get {
                return ResourceManager.GetString("Error_OrderTotal_IsNotEqualsToPayments", resourceCulture);
            }
        }
        
        public static string Error_OrderValueExceededMaximumValue {
            get {
                return ResourceManager.GetString("Error_OrderValueExceededMaximumValue", resourceCulture);
            }
        }
        
        public static string Error_PackageCodeIsInvalid {
            get {
                return ResourceManager.GetString("Error_PackageCodeIsInvalid", resourceCulture);
            }
        }
        
        public static string Error_PaymentMethodsContainsMoreThanOneCardTypeWithSelectedCorporative {
            get {
                return ResourceManager.GetString("Error_PaymentMethodsContainsMoreThanOneCardTypeWithSelectedCorporative", resourceCulture);
            }
        }
        
        public static string Error_PreOrderAlreadyAccepted {
            get {
                return ResourceManager.GetString("Error_PreOrderAlreadyAccepted", resourceCulture);
            }
        }
        
        public static string Error_PrinterBarCodeIdUniqueConstraint {
            get {
                return ResourceManager.GetString("Error_PrinterBarCodeIdUniqueConstraint", resourceCulture);
            }
        }
        
        public static string Error_RestoredOrderCannotAddNewItems {
            get {
                return ResourceManager.GetString("Error_RestoredOrderCannotAddNewItems", resourceCulture);
            }
        }
        
        public static string Error_SaleIsAlreadyRefunded {
            get {
                return ResourceManager.GetString("Error_SaleIsAlreadyRefunded", resourceCulture);
            }
        }
        
        public static string Error_ServiceCanceled {
            get {
                return ResourceManager.GetString("Error_ServiceCanceled", resourceCulture);
            }
        }
        
        public static string Error_ServiceItemShouldBeStoppedOrTimeLimitShouldBeEnded {
            get {
                return ResourceManager.GetString("Error_ServiceItemShouldBeStoppedOrTimeLimitShouldBeEnded", resourceCulture);
            }
        }
        
        public static string Error_ShiftIdDoesntHaveZReportIndex {
            get {
                return ResourceManager.GetString("Error_ShiftIdDoesntHaveZReportIndex", resourceCulture);
            }
        }
        
        public static string Error_SyncZReport {
            get {
                return ResourceManager.GetString("Error_SyncZReport", resourceCulture);
            }
        }
        
        public static string Error_Tabak_And_Alcho_UnableSoldViaCash {
            get {
                return ResourceManager.GetString("Error_Tabak_And_Alcho_UnableSoldViaCash", resourceCulture);
            }
        }
        
        public static string Error_TariffAlreadyBoundToService {
            get {
                return ResourceManager.GetString("Error_TariffAlreadyBoundToService", resourceCulture);
            }
        }
        
        public static string Error_TimeLimitException {
            get {
                return ResourceManager.GetString("Error_TimeLimitException", resourceCulture);
            }
        }
        
        public static string Error_TimeLimitIsOver {
            get {
                return ResourceManager.GetString("Error_TimeLimitIsOver", resourceCulture);
            }
        }
        
        public static string Error_TimeLimitMinimumDurationException {
            get {
                return ResourceManager.GetString("Error_TimeLimitMinimumDurationException", resourceCulture);
            }
        }
        
        public static string Error_TransactionDateCannotBeGreaterThanClosedWorkerShiftDate {
            get {
                return ResourceManager.GetString("Error_TransactionDateCannotBeGreaterThanClosedWorkerShiftDate", resourceCulture);
            }
        }
        
        public static string Error_TransactionDateCannotBeGreaterThanNow {
            get {
                return ResourceManager.GetString("Error_TransactionDateCannotBeGreaterThanNow", resourceCulture);
            }
        }
        
        public static string Error_TransactionDateCannotBeLowerThanCreatedWorkerShiftDate {
            get {
                return ResourceManager.GetString("Error_TransactionDateCannotBeLowerThanCreatedWorkerShiftDate", resourceCulture);
            }
        }
        
        public static string Error_UnableAssignDeliverOrderCustomerOrAddressEmpty {
            get {
                return ResourceManager.GetString("Error_UnableAssignDeliverOrderCustomerOrAddressEmpty", resourceCulture);
            }
        }
        
        public static string Error_UnableCancelQuavono_QuavonoPaymentAlreadyCanceled {
            get {
                return ResourceManager.GetString("Error_UnableCancelQuavono_QuavonoPaymentAlreadyCanceled", resourceCulture);
            }
        }
        
        public static string Error_UnableChangedOrder_PreCheked {
            get {
                return ResourceManager.GetString("Error_UnableChangedOrder_PreCheked", resourceCulture);
            }
        }
        
        public static string Error_UnableChangeOrder_OrderIsBlocked {
            get {
                return ResourceManager.GetString("Error_UnableChangeOrder_OrderIsBlocked", resourceCulture);
            }
        }
        
        public static string Error_UnableChangeOrderPayment_OrderHasDebt {
            get {
                return ResourceManager.GetString("Error_UnableChangeOrderPayment_OrderHasDebt", resourceCulture);
            }
        }
        
        public static string Error_UnableChangeOrderPayment_OrderTotalNotEqualsToPayments {
            get {
                return ResourceManager.GetString("Error_UnableChangeOrderPayment_OrderTotalNotEqualsToPayments", resourceCulture);
            }
        }
        
        public static string Error_UnableCompleteOrder_QuavonoOrderPaymentSelectedButNotPayed {
            get {
                return ResourceManager.GetString("Error_UnableCompleteOrder_QuavonoOrderPaymentSelectedButNotPayed", resourceCulture);
            }
        }
        
        public static string Error_UnableConfirmRemovedOrderItem_LabelDoesntExist {
            get {
                return ResourceManager.GetString("Error_UnableConfirmRemovedOrderItem_LabelDoesntExist", resourceCulture);
            }
        }
        
        public static string Error_UnableCreateQuavono_CurrentOrderQuavonoIsCanceled {
            get {
                return ResourceManager.GetString("Error_UnableCreateQuavono_CurrentOrderQuavonoIsCanceled", resourceCulture);
            }
        }
        
        public static string Error_UnableCreateQuavonoOrder_CurrentOrderHasPrePayments {
            get {
                return ResourceManager.GetString("Error_UnableCreateQuavonoOrder_CurrentOrderHasPrePayments", resourceCulture);
            }
        }
        
        public static string Error_UnableDeactivateHall_SomeTableHasActiveOrder {
            get {
                return ResourceManager.GetString("Error_UnableDeactivateHall_SomeTableHasActiveOrder", resourceCulture);
            }
        }
        
        public static string Error_UnableDeactivateTable_TableHasActiveOrder {
            get {
                return ResourceManager.GetString("Error_UnableDeactivateTable_TableHasActiveOrder", resourceCulture);
            }
        }
        
        public static string Error_UnableDeleteHall_SomeTablesHavectiveOrder {
            get {
                return ResourceManager.GetString("Error_UnableDeleteHall_SomeTablesHavectiveOrder", resourceCulture);
            }
        }
        
        public static string Error_UnableDeleteTable_TableHasActiveOrder {
            get {
                return ResourceManager.GetString("Error_UnableDeleteTable_TableHasActiveOrder", resourceCulture);
            }
        }
        
        public static string Error_UnableDetermineTarfifException {
            get {
                return ResourceManager.GetString("Error_UnableDetermineTarfifException", resourceCulture);
            }
        }
        
        public static string Error_UnableExecuteQuavono_OrderDoesntHaveQuavonoPayment {
            get {
                return ResourceManager.GetString("Error_UnableExecuteQuavono_OrderDoesntHaveQuavonoPayment", resourceCulture);
            }
        }
        
        public static string Error_UnableFindAnyVcrWithTerminalId {
            get {
                return ResourceManager.GetString("Error_UnableFindAnyVcrWithTerminalId", resourceCulture);
            }
        }
        
        public static string Error_UnableLogin_JsonDeserializeError {
            get {
                return ResourceManager.GetString("Error_UnableLogin_JsonDeserializeError", resourceCulture);
            }
        }
        
        public static string Error_UnableLogin_MaybeServerIsNotUpdated {
            get {
                return ResourceManager.GetString("Error_UnableLogin_MaybeServerIsNotUpdated", resourceCulture);
            }
        }
        
        public static string Error_UnableMoveGuestItems_TargetOrderIsSameAsCurrent {
            get {
                return ResourceManager.GetString("Error_UnableMoveGuestItems_TargetOrderIsSameAsCurrent", resourceCulture);
            }
        }
        
        public static string Error_UnableMoveGuestItems_TargetOrderIsSplitted {
            get {
                return ResourceManager.GetString("Error_UnableMoveGuestItems_TargetOrderIsSplitted", resourceCulture);
            }
        }
        
        public static string Error_UnableMoveGuestItemsToAnotherOrder_ProductGroupDiffer {
            get {
                return ResourceManager.GetString("Error_UnableMoveGuestItemsToAnotherOrder_ProductGroupDiffer", resourceCulture);
            }
        }
        
        public static string Error_UnablePostponePreOrder {
            get {
                return ResourceManager.GetString("Error_UnablePostponePreOrder", resourceCulture);
            }
        }
        
        public static string Error_UnableReleaseAwaitingOrder_CurrentOrderIsNotAwaiting {
            get {
                return ResourceManager.GetString("Error_UnableReleaseAwaitingOrder_CurrentOrderIsNotAwaiting", resourceCulture);
            }
        }
        
        public static string Error_UnableReleaseAwaitingOrder_TableHasActiveOrder {
            get {
                return ResourceManager.GetString("Error_UnableReleaseAwaitingOrder_TableHasActiveOrder", resourceCulture);
            }
        }
        
        public static string Error_UnableReleaseAwaitingOrder_TableOrHallDeleted {
            get {
                return ResourceManager.GetString("Error_UnableReleaseAwaitingOrder_TableOrHallDeleted", resourceCulture);
            }
        }
        
        public static string Error_UnableReturnOrder_NotEnoughProducts {
            get {
                return ResourceManager.GetString("Error_UnableReturnOrder_NotEnoughProducts", resourceCulture);
            }
        }
        
        public static string Error_UnableSaveInventory_IngredientUniqueConstraint {
            get {
                return ResourceManager.GetString("Error_UnableSaveInventory_IngredientUniqueConstraint", resourceCulture);
            }
        }
        
        public static string Error_UnableSaveRecipe_CycleDetected {
            get {
                return ResourceManager.GetString("Error_UnableSaveRecipe_CycleDetected", resourceCulture);
            }
        }
        
        public static string Error_UnableSendFiskal_CurrentOrderHasQuavonoPayedState {
            get {
                return ResourceManager.GetString("Error_UnableSendFiskal_CurrentOrderHasQuavonoPayedState", resourceCulture);
            }
        }
        
        public static string Error_UnableSeparateTable_AtLeastOneTableShouldStay {
            get {
                return ResourceManager.GetString("Error_UnableSeparateTable_AtLeastOneTableShouldStay", resourceCulture);
            }
        }
        
        public static string Error_UnableSeparateTable_OrderIsNotUnioned {
            get {
                return ResourceManager.GetString("Error_UnableSeparateTable_OrderIsNotUnioned", resourceCulture);
            }
        }
        
        public static string Error_UnableSetService_MinimumTimeLimit5Minutes {
            get {
                return ResourceManager.GetString("Error_UnableSetService_MinimumTimeLimit5Minutes", resourceCulture);
            }
        }
        
        public static string Error_UnableSwapTable_TableHasActiveOrder {
            get {
                return ResourceManager.GetString("Error_UnableSwapTable_TableHasActiveOrder", resourceCulture);
            }
        }
        
        public static string Error_UnableSwapTable_TargetTableDoesntHaveActiveOrder {
            get {
                return ResourceManager.GetString("Error_UnableSwapTable_TargetTableDoesntHaveActiveOrder", resourceCulture);
            }
        }
        
        public static string Error_UnableSwapTable_TargetTableIsUnioned {
            get {
                return ResourceManager.GetString("Error_UnableSwapTable_TargetTableIsUnioned", resourceCulture);
            }
        }
        
        public static string Error_UnableSwapTable_TargetTableUnioned {
            get {
                return ResourceManager.GetString("Error_UnableSwapTable_TargetTableUnioned", resourceCulture);
            }
        }
        
        public static string Error_UnableTransferProduct_DestOrderSameLabel {
            get {
                return ResourceManager.GetString("Error_UnableTransferProduct_DestOrderSameLabel", resourceCulture);
            }
        }
        
        public static string Error_UnableUnionOrders_MainOrderAndTargetTablesAlreadyUnioned {
            get {
                return ResourceManager.GetString("Error_UnableUnionOrders_MainOrderAndTargetTablesAlreadyUnioned", resourceCulture);
            }
        }
        
        public static string Error_UnableUnionOrders_MainOrderHasService {
            get {
                return ResourceManager.GetString("Error_UnableUnionOrders_MainOrderHasService", resourceCulture);
            }
        }
        
        public static string Error_UnableUnionOrders_MainOrderIsSplitted {
            get {
                return ResourceManager.GetString("Error_UnableUnionOrders_MainOrderIsSplitted", resourceCulture);
            }
        }
        
        public static string Error_UnableUnionOrders_MoreThanOneTargetTablesUnioned {
            get {
                return ResourceManager.GetString("Error_UnableUnionOrders_MoreThanOneTargetTablesUnioned", resourceCulture);
            }
        }
        
        public static string Error_UnableUnionOrders_OneOfTheTargetTableHasPayments {
            get {
                return ResourceManager.GetString("Error_UnableUnionOrders_OneOfTheTargetTableHasPayments", resourceCulture);
            }
        }
        
        public static string Error_UnableUnionOrders_OneOfTheTargetTableIsSplitted {
            get {
                return ResourceManager.GetString("Error_UnableUnionOrders_OneOfTheTargetTableIsSplitted", resourceCulture);
            }
        }
        
        public static string Error_UnableUnionOrders_ProductGroupDiffer {
            get {
                return ResourceManager.GetString("Error_UnableUnionOrders_ProductGroupDiffer", resourceCulture);
            }
        }
        
        public static string Error_UnableUnionOrders_UnionedTablesHasActiveService {
            get {
                return ResourceManager.GetString("Error_UnableUnionOrders_UnionedTablesHasActiveService", resourceCulture);
            }
        }
        
        public static string Error_UnableUpdateCallCenterOrder_CourierAttached {
            get {
                return ResourceManager.GetString("Error_UnableUpdateCallCenterOrder_CourierAttached", resourceCulture);
            }
        }
        
        public static string Error_UnableUpdateCallCenterOrder_OrderIsModified {
            get {
                return ResourceManager.GetString("Error_UnableUpdateCallCenterOrder_OrderIsModified", resourceCulture);
            }
        }
        
        public static string Error_UnableUpdateOnlineOrder {
            get {
                return ResourceManager.GetString("Error_UnableUpdateOnlineOrder", resourceCulture);
            }
        }
        
        public static string Error_UnableUpdateOrder_ItIsCanceled {
            get {
                return ResourceManager.GetString("Error_UnableUpdateOrder_ItIsCanceled", resourceCulture);
            }
        }
        
        public static string Error_UnableUpdateOrder_ItIsOpened {
            get {
                return ResourceManager.GetString("Error_UnableUpdateOrder_ItIsOpened", resourceCulture);
            }
        }
        
        public static string Error_WarehouseHaveProducts {
            get {
                return ResourceManager.GetString("Error_WarehouseHaveProducts", resourceCulture);
            }
        }
        
        public static string Error_WorkerDoesntHavePermission {
            get {
                return ResourceManager.GetString("Error_WorkerDoesntHavePermission", resourceCulture);
            }
        }
        
        public static string Error_YandexOrderCannotBeCanceled {
            get {
                return ResourceManager.GetString("Error_YandexOrderCannotBeCanceled", resourceCulture);
            }
        }
        
        public static string Error_YandexOrderCannotBeUpdated {
            get {
                return ResourceManager.GetString("Error_YandexOrderCannotBeUpdated", resourceCulture);
            }
        }
        
        public static string ExternalServerError {
            get {
                return ResourceManager.GetString("ExternalServerError", resourceCulture);
            }
        }
        
        public static string FiskalModuleIsNofConfigured {
            get {
                return ResourceManager.GetString("FiskalModuleIsNofConfigured", resourceCulture);
            }
        }
        
        public static string FunctionFailed {
            get {
                return ResourceManager.GetString("FunctionFailed", resourceCulture);
            }
        }
        
        public static string IngredientExistInOrder {
            get {
                return ResourceManager.GetString("IngredientExistInOrder", resourceCulture);
            }
        }
        
        public static string IngredientsHaveRelations {
            get {
                return ResourceManager.GetString("IngredientsHaveRelations", resourceCulture);
            }
        }
        
        public static string LoyaltyDiscountWithoutLoyalty {
            get {
                return ResourceManager.GetString("LoyaltyDiscountWithoutLoyalty", resourceCulture);
            }
        }
        
        public static string LoyaltyNotConfigured {
            get {
                return ResourceManager.GetString("LoyaltyNotConfigured", resourceCulture);
            }
        }
        
        public static string LoyaltyProviderNotFound {
            get {
                return ResourceManager.GetString("LoyaltyProviderNotFound", resourceCulture);
            }
        }
        
        public static string MovementCreatedSuccessfully {
            get {
                return ResourceManager.GetString("MovementCreatedSuccessfully", resourceCulture);
            }
        }
        
        public static string NoInternetConnection {
            get {
                return ResourceManager.GetString("NoInternetConnection", resourceCulture);
            }
        }
        
        public static string NoOneTvIsOnline {
            get {
                return ResourceManager.GetString("NoOneTvIsOnline", resourceCulture);
            }
        }
        
        public static string Noor_DeliveryPriceMustBeEmpty {
            get {
                return ResourceManager.GetString("Noor_DeliveryPriceMustBeEmpty", resourceCulture);
            }
        }
        
        public static string Noor_DiscountMustBeEmpty {
            get {
                return ResourceManager.GetString("Noor_DiscountMustBeEmpty", resourceCulture);
            }
        }
        
        public static string Noor_OrderHasActiveDelivery {
            get {
                return ResourceManager.GetString("Noor_OrderHasActiveDelivery", resourceCulture);
            }
        }
        
        public static string Noor_OrderIsClosed {
            get {
                return ResourceManager.GetString("Noor_OrderIsClosed", resourceCulture);
            }
        }
        
        public static string NotAllItemsWereDistributed {
            get {
                return ResourceManager.GetString("NotAllItemsWereDistributed", resourceCulture);
            }
        }
        
        public static string NoUpdates {
            get {
                return ResourceManager.GetString("NoUpdates", resourceCulture);
            }
        }
        
        public static string NowAllowedFromCashbox {
            get {
                return ResourceManager.GetString("NowAllowedFromCashbox", resourceCulture);
            }
        }
        
        public static string OrderIsResultOfPreOrder {
            get {
                return ResourceManager.GetString("OrderIsResultOfPreOrder", resourceCulture);
            }
        }
        
        public static string OrderIsResultOfSplit {
            get {
                return ResourceManager.GetString("OrderIsResultOfSplit", resourceCulture);
            }
        }
        
        public static string OrderItemContainsLabel {
            get {
                return ResourceManager.GetString("OrderItemContainsLabel", resourceCulture);
            }
        }
        
        public static string OrderItemContainsTakeAway {
            get {
                return ResourceManager.GetString("OrderItemContainsTakeAway", resourceCulture);
            }
        }
        
        public static string OrderItemLabelEmptyOrNotEnougthException {
            get {
                return ResourceManager.GetString("OrderItemLabelEmptyOrNotEnougthException", resourceCulture);
            }
        }
        
        public static string OrderItemsCountDoesntMatchLabelsCount {
            get {
                return ResourceManager.GetString("OrderItemsCountDoesntMatchLabelsCount", resourceCulture);
            }
        }
        
        public static string OrderRelateToAnotherShift {
            get {
                return ResourceManager.GetString("OrderRelateToAnotherShift", resourceCulture);
            }
        }
        
        public static string OrderTotalCashAndCardDoesntMatchError {
            get {
                return ResourceManager.GetString("OrderTotalCashAndCardDoesntMatchError", resourceCulture);
            }
        }
        
        public static string OrderTotalDoesNotMatchWithPayments {
            get {
                return ResourceManager.GetString("OrderTotalDoesNotMatchWithPayments", resourceCulture);
            }
        }
        
        public static string PasswordError {
            get {
                return ResourceManager.GetString("PasswordError", resourceCulture);
            }
        }
        
        public static string PaymentCategoryItemDoesntExist {
            get {
                return ResourceManager.GetString("PaymentCategoryItemDoesntExist", resourceCulture);
            }
        }
        
        public static string Postpone {
            get {
                return ResourceManager.GetString("Postpone", resourceCulture);
            }
        }
        
        public static string PreOrder {
            get {
                return ResourceManager.GetString("PreOrder", resourceCulture);
            }
        }
        
        public static string PreOrder_NextNotificationAt {
            get {
                return ResourceManager.GetString("PreOrder_NextNotificationAt", resourceCulture);
            }
        }
        
        public static string PrepaymentsGraterThanOrderTotal {
            get {
                return ResourceManager.GetString("PrepaymentsGraterThanOrderTotal", resourceCulture);
            }
        }
        
        public static string PrinterSettingsSavedSuccessfully {
            get {
                return ResourceManager.GetString("PrinterSettingsSavedSuccessfully", resourceCulture);
            }
        }
        
        public static string ProductAlreadyHasRecipe {
            get {
                return ResourceManager.GetString("ProductAlreadyHasRecipe", resourceCulture);
            }
        }
        
        public static string ProductDoesntHavePackageCode {
            get {
                return ResourceManager.GetString("ProductDoesntHavePackageCode", resourceCulture);
            }
        }
        
        public static string ProductInActiveOrder {
            get {
                return ResourceManager.GetString("ProductInActiveOrder", resourceCulture);
            }
        }
        
        public static string QuantityDoesntEnougthToWriteoff {
            get {
                return ResourceManager.GetString("QuantityDoesntEnougthToWriteoff", resourceCulture);
            }
        }
        
        public static string Question_CancelService {
            get {
                return ResourceManager.GetString("Question_CancelService", resourceCulture);
            }
        }
        
        public static string Question_RestoreService {
            get {
                return ResourceManager.GetString("Question_RestoreService", resourceCulture);
            }
        }
        
        public static string QuavonoOrderError {
            get {
                return ResourceManager.GetString("QuavonoOrderError", resourceCulture);
            }
        }
        
        public static string RequestTimeout {
            get {
                return ResourceManager.GetString("RequestTimeout", resourceCulture);
            }
        }
        
        public static string RestoreErrorAlreadyHasInventory {
            get {
                return ResourceManager.GetString("RestoreErrorAlreadyHasInventory", resourceCulture);
            }
        }
        
        public static string SameSwipeCardCode {
            get {
                return ResourceManager.GetString("SameSwipeCardCode", resourceCulture);
            }
        }
        
        public static string SameWorkerCodeError {
            get {
                return ResourceManager.GetString("SameWorkerCodeError", resourceCulture);
            }
        }
        
        public static string SavedSuccessfully {
            get {
                return ResourceManager.GetString("SavedSuccessfully", resourceCulture);
            }
        }
        
        public static string ShiftClosed {
            get {
                return ResourceManager.GetString("ShiftClosed", resourceCulture);
            }
        }
        
        public static string ShiftEntityCannotBeCanceled {
            get {
                return ResourceManager.GetString("ShiftEntityCannotBeCanceled", resourceCulture);
            }
        }
        
        public static string SmartOne_EmptyShiftCannotBeClosed {
            get {
                return ResourceManager.GetString("SmartOne_EmptyShiftCannotBeClosed", resourceCulture);
            }
        }
        
        public static string SmartOne_WithdrawBeforeCloseShift {
            get {
                return ResourceManager.GetString("SmartOne_WithdrawBeforeCloseShift", resourceCulture);
            }
        }
        
        public static string SmartOne_XReportNotImplemented {
            get {
                return ResourceManager.GetString("SmartOne_XReportNotImplemented", resourceCulture);
            }
        }
        
        public static string SomeProductsDontHaveIcpsOrBarCode {
            get {
                return ResourceManager.GetString("SomeProductsDontHaveIcpsOrBarCode", resourceCulture);
            }
        }
        
        public static string SuccessfullyCapitalize {
            get {
                return ResourceManager.GetString("SuccessfullyCapitalize", resourceCulture);
            }
        }
        
        public static string SuccessfullyLogged {
            get {
                return ResourceManager.GetString("SuccessfullyLogged", resourceCulture);
            }
        }
        
        public static string TableIsBusy {
            get {
                return ResourceManager.GetString("TableIsBusy", resourceCulture);
            }
        }
        
        public static string TerminalIdsAreDifferent {
            get {
                return ResourceManager.GetString("TerminalIdsAreDifferent", resourceCulture);
            }
        }
        
        public static string TerminalNotFound {
            get {
                return ResourceManager.GetString("TerminalNotFound", resourceCulture);
            }
        }
        
        public static string TerminalWasNotConfiguredForTheFiscalModule {
            get {
                return ResourceManager.GetString("TerminalWasNotConfiguredForTheFiscalModule", resourceCulture);
            }
        }
        
        public static string Tilla_InvalidMerchantInn {
            get {
                return ResourceManager.GetString("Tilla_InvalidMerchantInn", resourceCulture);
            }
        }
        
        public static string Tilla_InvalidQrCode {
            get {
                return ResourceManager.GetString("Tilla_InvalidQrCode", resourceCulture);
            }
        }
        
        public static string Tilla_NotFound {
            get {
                return ResourceManager.GetString("Tilla_NotFound", resourceCulture);
            }
        }
        
        public static string Tilla_PointsAlreadyRedeemed {
            get {
                return ResourceManager.GetString("Tilla_PointsAlreadyRedeemed", resourceCulture);
            }
        }
        
        public static string TitleUniqueConstraint_Error {
            get {
                return ResourceManager.GetString("TitleUniqueConstraint_Error", resourceCulture);
            }
        }
        
        public static string TVStylesSavedSuccessfully {
            get {
                return ResourceManager.GetString("TVStylesSavedSuccessfully", resourceCulture);
            }
        }
        
        public static string UnableCancelReturnOrder_ShiftChanged {
            get {
                return ResourceManager.GetString("UnableCancelReturnOrder_ShiftChanged", resourceCulture);
            }
        }
        
        public static string UnableChangeDebtPayment_ShiftChanged {
            get {
                return ResourceManager.GetString("UnableChangeDebtPayment_ShiftChanged", resourceCulture);
            }
        }
        
        public static string UnableChangeOrgType_AccessDenied {
            get {
                return ResourceManager.GetString("UnableChangeOrgType_AccessDenied", resourceCulture);
            }
        }
        
        public static string UnableChangeOrgType_ChangedInPanel {
            get {
                return ResourceManager.GetString("UnableChangeOrgType_ChangedInPanel", resourceCulture);
            }
        }
        
        public static string UnableCloseWorkerShift_ThereAreOpenedOrders {
            get {
                return ResourceManager.GetString("UnableCloseWorkerShift_ThereAreOpenedOrders", resourceCulture);
            }
        }
        
        public static string UnableCreateOrderWithDebt_DueDateInPast {
            get {
                return ResourceManager.GetString("UnableCreateOrderWithDebt_DueDateInPast", resourceCulture);
            }
        }
        
        public static string UnableDeleteDebtPayment_ShiftChanged {
            get {
                return ResourceManager.GetString("UnableDeleteDebtPayment_ShiftChanged", resourceCulture);
            }
        }
        
        public static string UnableRestoreOrder_DebtHasPayment {
            get {
                return ResourceManager.GetString("UnableRestoreOrder_DebtHasPayment", resourceCulture);
            }
        }
        
        public static string UnknownError {
            get {
                return ResourceManager.GetString("UnknownError", resourceCulture);
            }
        }
        
        public static string USBCardIsNotConnected {
            get {
                return ResourceManager.GetString("USBCardIsNotConnected", resourceCulture);
            }
        }
        
        public static string VCRError {
            get {
                return ResourceManager.GetString("VCRError", resourceCulture);
            }
        }
        
        public static string VCRIsOffline {
            get {
                return ResourceManager.GetString("VCRIsOffline", resourceCulture);
            }
        }
        
        public static string VCRTokenOrIpAddressDoesntExist {
            get {
                return ResourceManager.GetString("VCRTokenOrIpAddressDoesntExist", resourceCulture);
            }
        }
        
        public static string WebsocketIsNotRunning {
            get {
                return ResourceManager.GetString("WebsocketIsNotRunning", resourceCulture);
            }
        }
        
        public static string WillDontHaveFullGrantedUser {
            get {
                return ResourceManager.GetString("WillDontHaveFullGrantedUser", resourceCulture);
            }
        }
        
        public static string Yumio_DestinationOutsideZone {
            get {
                return ResourceManager.GetString("Yumio_DestinationOutsideZone", resourceCulture);
            }
        }
        
        public static string Yumio_OrderAlreadyCancelled {
            get {
                return ResourceManager.GetString("Yumio_OrderAlreadyCancelled", resourceCulture);
            }
        }
        
        public static string Yumio_OrderCannotUpdate {
            get {
                return ResourceManager.GetString("Yumio_OrderCannotUpdate", resourceCulture);
            }
        }
        
        public static string Yumio_OrderNotFound {
            get {
                return ResourceManager.GetString("Yumio_OrderNotFound", resourceCulture);
            }
        }
        
        public static string Yumio_PickupOutsideZone {
            get {
                return ResourceManager.GetString("Yumio_PickupOutsideZone", resourceCulture);
            }
        }
        
        public static string Yumio_UnknownError {
            get {
                return ResourceManager.GetString("Yumio_UnknownError", resourceCulture);
            }
        }
        
        public static string ZReportIsEmptyOrAlreadClosed {
            get {
                return ResourceManager.GetString("ZReportIsEmptyOrAlreadClosed", resourceCulture);
            }
        }
    }
}
