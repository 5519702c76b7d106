/*
 * Two static lookup tables shared across the process: Storage maps each sync model type to its
 * REST path segment, and Priority gives each segment name a number. Each Priority key is a Storage
 * value with its trailing slash removed, so a Storage value such as "orders/" only finds its
 * priority once the slash is stripped. Both dictionaries are built once on first use and remain
 * mutable afterwards.
 */
using System;
using System.Collections.Generic;

namespace TelviDor.Synchronization.Api.Contracts.Models
{
    public static class UrlStorage
    {
        /// <summary>
        /// Keyed by exact runtime Type, so a subclass of a listed model finds no entry, and the
        /// indexer throws KeyNotFoundException for any unlisted type. Every path here ends with a
        /// slash.
        /// </summary>
        public static Dictionary<Type, string> Storage { get; } = new Dictionary<Type, string>()
        {
            {typeof(WorkerSync), "workers/" },
            {typeof(CustomerSync), "customers/" },
            {typeof(CustomerAddressSync), "customer_addresses/" },

            {typeof(HallSync), "halls/" },
            {typeof(TableModelSync), "tables/" },

            {typeof(IncomeSync), "incomes/" },
            {typeof(IncomeItemSync), "income_items/" },

            {typeof(OrderSync), "orders/" },
            {typeof(OrderItemSync), "order_items/" },
            {typeof(RemovedOrderItemSync), "removed_order_items/" },
            {typeof(PayedOrderDebtSync), "paid_order_debts/" },
            {typeof(OrderPaymentSync), "order_payments/" },
            {typeof(OrderDebtSync), "order_debts/" },

            {typeof(CategorySync), "categories/" },
            {typeof(IngredientSync), "ingredients/" },
            {typeof(ProductSync), "products/" },

            {typeof(ProductPhotoSync), "product_photos/" },
            {typeof(ReadyProductWarehouseSync), "ready_product_warehouses/" },
            {typeof(WarehouseSync), "ingredient_warehouses/" },

            {typeof(RecipeSync), "recipes/" },
            {typeof(RecipeItemSync), "recipe_items/" },
            {typeof(ShiftSync), "shifts/" },
            {typeof(WorkerShiftSync), "worker_shifts/" },

            {typeof(TelegramSettingSync), "change_tg_settings/" },
            {typeof(ProviderSync), "providers/" },
            {typeof(SemiProductSync), "semi_products/" },
        };

        /// <summary>
        /// For the models shown, each id field points at a kind with an equal or smaller number:
        /// order_items is 11, above orders at 10 and products at 7, and recipe_items is 25, above
        /// recipes at 24 and ingredients at 16. CategorySync's parent_id points back into
        /// categories itself.
        /// </summary>
        public static Dictionary<string, int> Priority { get; } = new Dictionary<string, int>()
        {
            {"change_tg_settings", 0 },
            {"customers", 1 },
            {"customer_addresses", 2 },
            {"workers", 3 },
            {"halls", 4 },
            {"tables", 5 },
            {"categories", 6 },
            {"products" , 7 },
            {"shifts", 8 },
            {"worker_shifts", 9 },
            {"orders", 10 },
            {"order_items", 11 },
            {"removed_order_items", 12 },
            {"order_payments", 13 },
            {"order_debts", 14 },
            {"paid_order_debts", 15},
            {"ingredients" , 16 },
            {"semi_products" , 17 },
            {"providers", 18 },
            {"incomes", 19 },
            {"income_items", 20 },
            {"product_photos", 21 },
            {"ready_product_warehouses", 22 },
            {"ingredient_warehouses", 23 },
            {"recipes", 24 },
            {"recipe_items" , 25 }
        };
    }

}
