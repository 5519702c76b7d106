// TelviDor.WPF/Models/Enumerations/CompletingOrderItemStrategy.cs
namespace TelviDor.WPF.Models.Enumerations
{
    /// <summary>
    /// How an added order item moves toward completion: printed, cooking, then ready. Which steps
    /// run depends on local, calc delivery or customer mode.
    /// </summary>
    public enum CompletingOrderItemStrategy
    {
        /// <summary>
        /// in local mode - product is printed, in calc delivery - product is printed and turned to cooking and then ready. in customer mode - just product is turned to Ready.
        /// </summary>
        ImmediatelyComplete,

        /// <summary>
        /// in local mode - product is printed and turned to Cooking, in calc delivery - product is printed in local and turned to cooking in delivery. in customer mode - product is turned to cooking.
        /// </summary>
        StartCookingThenComplete
    }
}
