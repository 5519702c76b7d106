/*
 * Holds one analysed item as a flat result row: the item and its category, its sales amount,
 * count, profit and self price, its shares of turnover by amount, quantity and profit, a
 * coefficient of variation, and string labels in XYZ, ABC_Profit, ABC_Sales and ABC_Count.
 */
namespace TelviDor.Shared.DTO
{
    public class ABCXYZResult
    {
        public int Id { get; set; }
        public string Name { get; set; }
        public int CategoryId { get; set; }
        public string CategoryName { get; set; }
        public decimal SalesAmount { get; set; }
        /// <summary>
        /// SalesCount is a decimal rather than an int, so fractional quantities fit.
        /// </summary>
        public decimal SalesCount { get; set; }
        public decimal Profit { get; set; }
        public decimal SelfPrice { get; set; }
        public decimal ShareInTurnover { get; set; }
        public decimal ShareInTurnoverQuantity { get; set; }
        public decimal ShareInTurnoverProfit { get; set; }
        public decimal CoefficientOfVariation { get; set; }
        public string XYZ { get; set; }
        public string ABC_Profit { get; set; }
        public string ABC_Sales { get; set; }
        public string ABC_Count { get; set; }
    }
}
