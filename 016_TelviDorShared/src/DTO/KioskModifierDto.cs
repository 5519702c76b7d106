/*
 * Plain data carrier for one kiosk modifier. It holds identifiers, price, priority, amount bounds
 * and three title strings, with no logic of its own.
 */
namespace TelviDor.Shared.DTO
{
    public class KioskModifierDto
    {
        public string MenuModifierId { get; set; }
        public int ProductId { get; set; }
        public decimal Price { get; set; }
        public int Priority { get; set; }
        public int MinAmount { get; set; }
        public int MaxAmount { get; set; }
        public string TitleRu { get; set; }
        public string TitleUz { get; set; }
        public string TitleEn { get; set; }
    }
}
