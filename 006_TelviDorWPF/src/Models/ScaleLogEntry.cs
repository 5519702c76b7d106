/*
 * Records one scale interaction as a display-ready row. The constructor stamps the local time and
 * turns the raw response bytes into spaced hex text, and read-only properties format the time and
 * status for a list.
 */
using System;

namespace TelviDor.WPF.Models;

/// <summary>
/// Запись лога взаимодействия с весами (для тестового экрана).
/// </summary>
public class ScaleLogEntry
{
    public ScaleLogEntry(string productName, int pluNumber, bool isSuccess, string message, byte[] rawResponse = null)
    {
        Timestamp = DateTime.Now;
        ProductName = productName;
        PluNumber = pluNumber;
        IsSuccess = isSuccess;
        Message = message;
        // For example, bytes {0x0A, 0xFF} give "0A-FF" from BitConverter, which is stored as "0A
        // FF". A null array gives an empty string.
        RawResponse = rawResponse != null ? BitConverter.ToString(rawResponse).Replace("-", " ") : string.Empty;
    }

    public DateTime Timestamp { get; set; }
    public string ProductName { get; set; }
    public int PluNumber { get; set; }
    public bool IsSuccess { get; set; }
    public string Message { get; set; }
    public string RawResponse { get; set; }

    public string TimestampFormatted => Timestamp.ToString("HH:mm:ss");
    public string Status => IsSuccess ? "OK" : "Error";
}
