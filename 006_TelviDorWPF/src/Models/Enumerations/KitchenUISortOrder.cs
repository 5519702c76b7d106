// TelviDor.WPF/Models/Enumerations/KitchenUISortOrder.cs

namespace TelviDor.WPF.Models.Enumerations
{
    /// <summary>
    /// Kitchen UI sort choices: date ascending or date descending.
    /// </summary>
    public enum KitchenUISortOrder
    {
        DateAsc,
        DateDesc
    }
}
