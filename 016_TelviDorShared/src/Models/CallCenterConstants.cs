/*
 * Holds shared string codes as static fields: two organisation-type values, a Cyrillic text label,
 * change-action names for products, categories, ingredients and recipes, and four status values.
 */
namespace TelviDor.Shared.Models
{
    public static class CallCenterConstants
    {
        #region Constants

        public static string FoodPoint = "food_point";
        public static string CallCenter = "call_center";
        /// <summary>
        /// Unlike the other values, this one is Cyrillic display text rather than a snake_case
        /// code.
        /// </summary>
        public static string CallCenterCashier = "Кол центр";

        /// <summary>
        /// Product actions have no prefix while category, ingredient and recipe actions do, so one
        /// action string names both the entity kind and the operation. A bulk delete exists only
        /// for products and categories.
        /// </summary>
        public static string CreateProductAction = "create";
        public static string UpdateProductAction = "update";
        public static string DeleteProductAction = "delete";
        public static string BulkDeleteProductAction = "bulk_delete";

        public static string CreateCategoryAction = "category_create";
        public static string UpdateCategoryAction = "category_update";
        public static string DeleteCategoryAction = "category_delete";
        public static string BulkDeleteCategoryAction = "category_bulk_delete";

        public static string CreateIngredientAction = "ingredient_create";
        public static string UpdateIngredientAction = "ingredient_update";
        public static string DeleteIngredientAction = "ingredient_delete";

        public static string CreateRecipeAction = "recipe_create";
        public static string UpdateRecipeAction = "recipe_update";
        public static string DeleteRecipeAction = "recipe_delete";

        public static string OnTheWay = "on_the_way";
        public static string Completed = "completed";
        public static string Received = "received";
        public static string ProductNotInSale = "no_product_in_sale";
        #endregion
    }
}
