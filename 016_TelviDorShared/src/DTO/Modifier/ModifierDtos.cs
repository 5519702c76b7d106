namespace TelviDor.Shared.DTO.Modifier
{
    /// <summary>
    /// Modifier chosen for an order line, as sent with the order.
    /// </summary>
    public class OrderItemModifierInputDto
    {
        public int ModifierProductId { get; set; }
        public int ProductModifierGroupId { get; set; }
        public string ModifierName { get; set; }
        public decimal Price { get; set; }
        public decimal Amount { get; set; }
        public int DefaultAmount { get; set; }
        public int FreeAmount { get; set; }
        public bool HideIfDefaultAmount { get; set; }
    }

    /// <summary>
    /// Modifier group of a menu product.
    /// </summary>
    public class ProductModifierGroupDto
    {
        public int Id { get; set; }
        public int ModifierCategoryId { get; set; }
        public string CategoryTitle { get; set; }
        public int MinAmount { get; set; }
        public int MaxAmount { get; set; }
        public int FreeAmount { get; set; }
        public bool Required { get; set; }
        public bool ChildModifiersHaveMinMaxRestrictions { get; set; }
        public int Priority { get; set; }
    }
}
