/*
 * Collects barcode characters one at a time. Build returns the collected text and empties the
 * buffer, so the next input starts fresh.
 */
using System.Text;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class InputBarCodeBuilder
    {
        private StringBuilder _sb;
        public InputBarCodeBuilder()
        {
            _sb = new StringBuilder();
        }

        public void AddBarCodeCharacter(string character)
        {
            _sb.Append(character);
        }

        public string Build()
        {
            var barcode = _sb.ToString();
            // Because the buffer is cleared after reading, calling Build twice in a row returns
            // the code and then an empty string.
            ClearBuilder();
            return barcode;
        }

        public void ClearBuilder()
        {
            _sb.Clear();
        }
    }
}
