/*
 * Carries a food point's id, title and text connection state.
 */
namespace TelviDor.Shared.Models
{
   public class FoodPointConnection
    {
        public string FoodPointTitle { get; set; }
        public int FoodPointId { get; set; }
        public string State { get; set; }
        /// <summary>
        /// Case-sensitive match; null or any other state counts as disconnected.
        /// </summary>
        public bool IsConnected { get { return State == "connected"; } }
    }
}
