using System.Threading.Tasks;
using TelviDor.WPF.Stores;

namespace TelviDor.WPF.Services.Order;

/// <summary>
/// Сервис для обработки пользовательских действий с заказом из корзины.
/// </summary>
public interface IOrderActionsHandler
{
    /// <summary>
    /// Редактирует комментарий к заказу, отображаемый в комментарии на кухню.
    /// </summary>
    /// <param name="cart">Корзина заказов</param>
    void EditKitchenComment(CartStoreBase cart);

    /// <summary>
    /// Редактирует комментарий к заказу, отображаемый в комментарии для гостя.
    /// </summary>
    /// <param name="cart">Корзина заказов</param>
    void EditChequeComment(CartStoreBase cart);

    /// <summary>
    /// Изменить официанта заказа.
    /// </summary>
    /// <param name="cart">Корзина заказов</param>
    /// <param name="currentWaiterName">Текущий официант заказа</param>
    Task<ChangeWaiterResult> ChangeWaiterAsync(CartStoreBase cart, string currentWaiterName);

    /// <summary>
    /// Отправляет на печать предчек заказа.
    /// </summary>
    /// <param name="orderId">Идентификатор заказа</param>
    Task<PrechequeResult> PrintPrechequeAsync(int orderId);

    /// <summary>
    /// Отображает журнал SMS-сообщений заказа.
    /// </summary>
    /// <param name="orderId">Идентификатор заказа</param>
    void ShowSmsLog(int orderId);

    /// <summary>
    /// Управляет категориями (метками) позиции заказа.
    /// </summary>
    /// <param name="cart">Корзина заказов</param>
    /// <param name="container">Контейнер позиции заказа</param>
    Task ManageLabelsAsync(CartStoreBase cart, Models.CartOrderItemContainer container);

    /// <summary>
    /// Запрашивает новое количество гостей.
    /// </summary>
    /// <param name="currentCount">Текущее количество гостей</param>
    Task<int?> SetGuestCountAsync(int currentCount);
}
