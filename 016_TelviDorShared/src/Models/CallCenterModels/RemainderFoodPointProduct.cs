/*
 * Pairs a food point's title with a product's remaining quantity there.
 */
namespace TelviDor.Shared.Models.CallCenterModels
{
    public class RemainderFoodPointProduct
    {
        public string FoodPointTitle { get; set; }

        public double Remainder { get; set; }
    }
}
