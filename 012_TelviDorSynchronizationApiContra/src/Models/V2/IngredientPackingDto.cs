/*
 * Describes one packing of an ingredient, linked by IngredientId, with both a local Id and a
 * ServerId. Its four decimal quantities (Coefficient, Tare, Netto and Brutto) are not related to
 * each other by anything here.
 */
namespace TelviDor.Synchronization.Api.Contracts.Models.V2
{
    public class IngredientPackingDto : IDto
    {
        public int Id { get; set; }
        public int ServerId { get; set; }
        public string Title { get; set; }
        public decimal Coefficient { get; set; }
        public decimal Tare { get; set; }
        public decimal Netto { get; set; }
        public decimal Brutto { get; set; }
        public int IngredientId { get; set; }
        public bool IsDeleted { get; set; }
        public string BarCode { get; set; }

        public string Url => "ingredient/package";
    }
}
