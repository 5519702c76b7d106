namespace TelviDor.WPF.Models.Infrastructure;

/// <summary>
/// Настройки подключения к весам Штрих процессинговым (tcp/ip).
/// </summary>
public class ShtrixScaleSettings
{
    /// <summary>
    /// ip-адрес контроллера весов.
    /// </summary>
    public string IpAddress { get; set; } = "192.168.1.100";

    /// <summary>
    /// Порт контроллера весов (стандартный 1111).
    /// </summary>
    public int RemotePort { get; set; } = 1111;

    /// <summary>
    /// Локальный порт POS-терминала для получения push-данных от весов (стандартный 2005).
    /// </summary>
    public int LocalPort { get; set; } = 2005;

    /// <summary>
    /// Пароль доступа к весам (стандартный "0030").
    /// </summary>
    public string Password { get; set; } = "0030";

    /// <summary>
    /// Ёмкость горячих кнопок на весах (стандартно 45).
    /// </summary>
    public int MaxHotkeys { get; set; } = 45;

    /// <summary>
    /// Включены ли весы при старте.
    /// </summary>
    public bool IsEnabled { get; set; }
}
