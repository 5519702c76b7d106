namespace TelviDor.VCR.Options
{
    /// <summary>
    /// Settings bound from the configuration section named by Key.
    /// </summary>
    public class TasnifOptions
    {
        public static string Key = "TasnifOptions";
        
        public string Url { get; set; }
        
        /// <summary>
        /// Tasnif login
        /// </summary>
        public string Login { get; set; }
        
        
        /// <summary>
        /// Tasnif password
        /// </summary>
        public string Password { get; set; }
        
        /// <summary>
        /// Should this code validate if value is assigned to product or not.
        /// </summary>
        public bool IgnoreLabelValidation { get; set; } = false;
    }
}
