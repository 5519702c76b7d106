namespace TelviDor.Shared
{
    public static class Helper
    {
        /// <summary>
        /// Marking code as it is sent to the fiscal services: without surrounding whitespace.
        /// </summary>
        public static string NormalizeLabel(this string label) => label?.Trim();
    }
}
