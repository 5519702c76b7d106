/*
 * Maps integer error codes from Constants to strings from the project's resource class and looks a
 * message up by code. The table is one static dictionary, filled by the field initializer when the
 * type is initialized, and GetErrorMessage only reads it.
 */
using TelviDor.Shared;
using System.Collections.Generic;

namespace TelviDor.WPF.Models
{
    public static class ErrorContainer
    {
        /// <summary>
        /// Entries use indexer assignment, not Add, so if two Constants share a value the later
        /// line silently replaces the earlier message instead of throwing. Most keys map to the
        /// resource of the same name, but ReadyProductNotEnoughInWarehouse uses
        /// NotEnoughInWarehouse and LicenseExpired uses LicenseHasExpired.
        /// </summary>
        public static Dictionary<int, string> Errors = new Dictionary<int, string>()
        {
            [Constants.ProductInActiveOrder] = Properties.Resources.ProductInActiveOrder,
            [Constants.CustombarCodeUnqiueConstraint] = Properties.Resources.CustombarCodeUnqiueConstraint,
            [Constants.ProductAlreadyHasRecipe] = Properties.Resources.ProductAlreadyHasRecipe,
            [Constants.ActiveShiftDoesntExist] = Properties.Resources.ActiveShiftDoesntExist,
            [Constants.IngredientExistInOrder] = Properties.Resources.IngredientExistInOrder,
            [Constants.PasswordError] = Properties.Resources.PasswordError,
            [Constants.ClientVersionInvalid] = Properties.Resources.ClientVersionInvalid,
            [Constants.SomeProductsDontHaveIcpsOrBarCode] = Properties.Resources.SomeProductsDontHaveIcpsOrBarCode,
            [Constants.OrderItemLabelEmptyOrNotEnougthException] = Properties.Resources.OrderItemLabelEmptyOrNotEnougthException,
            [Constants.CannotCreateOrderTableAlreadyHasOrder] = Properties.Resources.CannotCreateOrderTableAlreadyHasOrder,
            [Constants.CannotUpdateOrCloseOrderOrderAlreadyClosed] = Properties.Resources.CannotUpdateOrCloseOrderOrderAlreadyClosed,
            [Constants.ReadyProductNotEnoughInWarehouse] = Properties.Resources.NotEnoughInWarehouse,
            [Constants.WebsocketIsNotRunning] = Properties.Resources.WebsocketIsNotRunning,
            [Constants.OrderTotalCashAndCardDoesntMatchError] = Properties.Resources.OrderTotalCashAndCardDoesntMatchError,
            [Constants.CannotCompleteOrderWithDebtTotalCardAndCash] = Properties.Resources.CannotCompleteOrderWithDebtTotalCardAndCash,
            [Constants.CannotCreateCashbackOrder] = Properties.Resources.CannotCreateCashbackOrder,
            [Constants.IngredientsHaveRelations] = Properties.Resources.IngredientsHaveRelations,
            [Constants.ExternalServerError] = Properties.Resources.ExternalServerError,
            [Constants.SameWorkerCodeError] = Properties.Resources.SameWorkerCodeError,
            [Constants.CannotCreateWorkerWithWorkerPersonalType] = Properties.Resources.CannotCreateWorkerWithWorkerPersonalType,
            [Constants.WillDontHaveFullGrantedUser] = Properties.Resources.WillDontHaveFullGrantedUser,
            [Constants.CannotCreateNewShiftPreviousOneIsOpened] = Properties.Resources.CannotCreateNewShiftPreviousOneIsOpened,
            [Constants.LicenseExpired] = Properties.Resources.LicenseHasExpired
        };

        /// <summary>
        /// Uses TryGetValue so a code with no entry does not throw; for example, a code absent from
        /// the table falls through to the null return.
        /// </summary>
        public static string GetErrorMessage(int code)
        {
            if (Errors.TryGetValue(code, out var message))
            {
                return message;
            }

            // Callers receive null for unmapped codes and must supply their own fallback text.
            return null;
        }
    }
}
