using System;

namespace TelviDor.WPF.PrinterView;

/// <summary>
/// Модель данных для печати QR-кода эквайринга
/// </summary>
public class QrPaymentPrintModel
{
    /// <summary>
    /// Конструктор
    /// </summary>
    /// <param name="paymentUrl">URL платежной страницы</param>
    public QrPaymentPrintModel(string paymentUrl)
    {
        // A blank URL is rejected because there would be nothing to encode into the QR code.
        if (string.IsNullOrWhiteSpace(paymentUrl))
            throw new ArgumentNullException(nameof(paymentUrl));

        PaymentUrl = paymentUrl;
    }

    /// <summary>
    /// URL платежной страницы, который будет кодирован в QR-код
    /// </summary>
    public string PaymentUrl { get; set; }
}
