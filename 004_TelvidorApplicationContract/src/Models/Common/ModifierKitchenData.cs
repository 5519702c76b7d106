/*
 * Concrete IModifier whose constructor fills all five properties, which stay settable afterwards.
 */
namespace Telvidor.Application.Contract.Models.Common
{
    public class ModifierKitchenData : IModifier
    {
        /// <summary>
        /// hideAmount is optional, so a caller passing four arguments gets HideAmount false.
        /// </summary>
        public ModifierKitchenData(int productModifierId, string name, decimal amount, bool hideIfDefault, bool hideAmount = false)
        {
            ProductModifierId = productModifierId;
            Name = name;
            Amount = amount;
            HideIfDefault = hideIfDefault;
            HideAmount = hideAmount;
        }

        public int ProductModifierId { get; set; }
        public string Name { get; set; }
        public decimal Amount { get; set; }
        public bool HideIfDefault { get; set; }
        public bool HideAmount { get; set; }
    }
}
