/*
 * Logs a message with any model appended as JSON after " : " at the given level.
 */
using Newtonsoft.Json;
using Microsoft.Extensions.Logging;

namespace TelviDor.WPF.Extenstions
{
    public static class LoggerExtensions
    {
        public static void LogJson<T>(this ILogger logger,
            LogLevel logLevel, string message, T model)
        {
            // The model is serialized before the logger checks the level, so serialization runs
            // even when that level is off.
            var jsonModel = JsonConvert.SerializeObject(model);

            var finalMessage = message + " : " + jsonModel;

            logger.Log(logLevel, finalMessage);
        }
    }
}
