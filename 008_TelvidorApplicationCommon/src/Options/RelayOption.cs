/*
 * Holds a relay's serial port name and baud rate, stored under the Key name.
 */
namespace Telvidor.Application.Common.Options
{
    public class RelayOption
    {
        public static string Key = "RelayOption";

        public string ComPort { get; set; }
        public int BaudRate { get; set; }
    }
}
