/*
 * One packaging option for an ingredient: title, coefficient, tare, net and gross weights, unit
 * type text and barcode.
 */
namespace TelviDor.Shared.DTO
{
    public class IngredientPackageDto
    {
        public int Id { get; set; }
        public string Title { get; set; }
        public decimal Coefficient { get; set; }
        public decimal Tare { get; set; }
        public decimal Netto { get; set; }
        public decimal Brutto { get; set; }
        public string UnitType { get; set; }
        public string BarCode { get; set; }
    }
}
