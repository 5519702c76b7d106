using System;
using System.Threading.Tasks;

namespace TelviDor.WPF.Services.Scale;

/// <summary>
/// Интерфейс TCP-клиента для электронных весов Штрих-М.
/// </summary>
public interface IShtrixScaleClient : IDisposable
{
    /// <summary>
    /// Устанавливает параметры подключения к весам.
    /// </summary>
    /// <param name="ipAddress">IP-адрес весов</param>
    /// <param name="remotePort">Порт весов</param>
    /// <param name="localPort">Локальный порт для подключения</param>
    /// <param name="password">Пароль весов</param>
    void Connect(string ipAddress, int remotePort, int localPort, string password);

    /// <summary>
    /// Отключается от весов.
    /// </summary>
    void Disconnect();

    /// <summary>
    /// Возвращает состояние подключения.
    /// </summary>
    bool IsConnected { get; }

    /// <summary>
    /// Загружает PLU на весы.
    /// </summary>
    /// <param name="pluNumber">Номер PLU</param>
    /// <param name="name">Наименование блюда</param>
    /// <param name="priceRub">Цена в рублях</param>
    /// <param name="goodsType">Тип товара (0 = фиксированная цена)</param>
    Task<ScaleResponse> LoadPluAsync(int pluNumber, string name, decimal priceRub, int goodsType = 0);

    /// <summary>
    /// Привязывает клавишу к PLU.
    /// </summary>
    /// <param name="hotkeyNumber">Номер хоткея</param>
    /// <param name="pluNumber">Номер PLU</param>
    Task<ScaleResponse> SetHotkeyAsync(int hotkeyNumber, int pluNumber);

    /// <summary>
    /// Загружает PLU на весы и привязывает клавишу к PLU.
    /// </summary>
    /// <param name="pluNumber">Номер PLU</param>
    /// <param name="name">Наименование блюда</param>
    /// <param name="priceRub">Цена в рублях</param>
    /// <param name="hotkeyNumber">Номер хоткея</param>
    /// <param name="goodsType">Тип товара (0 = фиксированная цена)</param>
    Task<ScaleResponse> LoadPluWithHotkeyAsync(int pluNumber, string name, decimal priceRub, int hotkeyNumber, int goodsType = 0);
}
