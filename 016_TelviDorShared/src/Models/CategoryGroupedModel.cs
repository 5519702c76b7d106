namespace TelviDor.Shared.Models
{
    /// <summary>
    /// Sales of one product category in a report.
    /// </summary>
    public class CategoryGroupedModel
    {
        public int ProductCategoryId { get; set; }
        public string GroupedProductCategoryName { get; set; }
        public decimal GroupedProductCount { get; set; }
        public decimal GroupedProductPrice { get; set; }
        public decimal GroupedProductTotal { get; set; }
        public decimal DifferenceForPer { get; set; }
        public decimal DifferenceType { get; set; }
        public bool IgnoreFromReports { get; set; }
        public bool IsPersonalConsumption { get; set; }
    }

    /// <summary>
    /// Two rows are the same category when their category titles are equal.
    /// </summary>
    public class CategoryGroupedModelComparer : IEqualityComparer<CategoryGroupedModel>
    {
        public bool Equals(CategoryGroupedModel x, CategoryGroupedModel y)
            => ReferenceEquals(x, y) || (x != null && y != null && x.GroupedProductCategoryName == y.GroupedProductCategoryName);

        public int GetHashCode(CategoryGroupedModel obj) => obj.GroupedProductCategoryName?.GetHashCode() ?? 0;
    }
}
