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
    }
}
