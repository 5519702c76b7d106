namespace TelviDor.VCR.Options
{
    /// <summary>
    /// Register settings bound from the configuration section named by Key.
    /// </summary>
    public class VCROption
    {
        public const string Key = "Vcr";
        public int Timeout { get; set; }
        public string FillEmptyBarcodesWith { get; set; }
        /// <summary>
        /// Key under which VCRDevice.HashedPassword, a register's stored password, is encrypted.
        /// </summary>
        public string PasswordKey { get; set; }
    }
}
