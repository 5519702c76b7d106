using System.Threading.Tasks;
using TelviDor.WPF.Stores;

namespace TelviDor.WPF.Services.Cart;

/// <summary>
/// Интерфейс обработчика UI-действий с корзиной.
/// Предоставляет абстракцию для изменения количества товаров, добавления/удаления,
/// редактирования комментариев и обработки штрихкодов.
/// </summary>
public interface ICartUIHandler
{
    /// <summary>
    /// Добавляет товар в корзину.
    /// </summary>
    /// <param name="cart">Корзина</param>
    /// <param name="menuProduct">Меню товар</param>
    /// <param name="guestIdentity">Номер гостя</param>
    /// <param name="isTakeAway">Признак самовывоза</param>
    /// <param name="price">Цена</param>
    /// <param name="count">Количество</param>
    /// <param name="canAddNewOrderItem">Разрешено ли создавать новый OrderItem</param>
    Task<bool> AddProductAsync(
        CartStoreBase cart,
        Models.IMenuProduct menuProduct,
        int guestIdentity,
        bool isTakeAway,
        decimal price,
        decimal count = 1,
        bool canAddNewOrderItem = true);

    /// <summary>
    /// Добавляет товар в существующий контейнер корзины.
    /// </summary>
    /// <param name="cart">Корзина</param>
    /// <param name="container">Контейнер позиции заказа</param>
    /// <param name="menuProduct">Меню товар</param>
    Task<bool> AddProductToContainerAsync(
        CartStoreBase cart,
        Models.CartOrderItemContainer container,
        Models.IMenuProduct menuProduct);

    /// <summary>
    /// Удаляет позицию из корзины (с учётом прав и банкета).
    /// </summary>
    /// <param name="cart">Корзина</param>
    /// <param name="container">Контейнер позиции заказа</param>
    /// <param name="menuProduct">Меню товар</param>
    /// <param name="currentGroupNumber">Номер группы в которой удаляется товар</param>
    /// <param name="canWorkerRemove">Может ли работник удалить позицию</param>
    /// <returns>true — позиция удалена; false — удаление запрещено</returns>
    Task<bool> RemoveProductAsync(
        CartStoreBase cart,
        Models.CartOrderItemContainer container,
        Models.IMenuProduct menuProduct,
        int currentGroupNumber,
        bool canWorkerRemove);

    /// <summary>
    /// Изменяет количество товара в позиции заказа.
    /// </summary>
    /// <param name="cart">Корзина</param>
    /// <param name="container">Контейнер позиции заказа</param>
    /// <param name="menuProduct">Меню товар</param>
    /// <param name="currentGroupNumber">Номер группы в которой изменяется количество товара</param>
    /// <param name="canWorkerRemove">Может ли работник удалить позицию (когда количество становится ≤ 0)</param>
    /// <param name="cartVersion">Версия корзины</param>
    Task<bool> ChangeQuantityViaCalcAsync(
        CartStoreBase cart,
        Models.CartOrderItemContainer container,
        Models.IMenuProduct menuProduct,
        int currentGroupNumber,
        bool canWorkerRemove,
        Domain.Enumerations.CartVersion cartVersion);

    /// <summary>
    /// Изменяет общую стоимость позиции заказа путём пересчёта количества.
    /// </summary>
    /// <param name="cart">Корзина</param>
    /// <param name="container">Контейнер позиции заказа</param>
    /// <param name="menuProduct">Меню товар</param>
    /// <param name="currentGroupNumber">Номер группы в которой изменяется общая стоимость товара</param>
    /// <param name="canWorkerRemove">Может ли работник удалить позицию</param>
    /// <param name="cartVersion">Версия корзины</param>
    Task<bool> ChangeTotalViaCalcAsync(
        CartStoreBase cart,
        Models.CartOrderItemContainer container,
        Models.IMenuProduct menuProduct,
        int currentGroupNumber,
        bool canWorkerRemove,
        Domain.Enumerations.CartVersion cartVersion);

    /// <summary>
    /// Редактирует комментарий к позиции заказа.
    /// </summary>
    /// <param name="container">Контейнер позиции заказа</param>
    void EditProductComment(Models.CartOrderItemContainer container);

    /// <summary>
    /// Обрабатывает сканированный штрихкод (производит поиск продукта и добавляет в корзину).
    /// </summary>
    /// <param name="cart">Корзина</param>
    /// <param name="barcode">Штрихкод</param>
    /// <param name="guestIdentity">Номер гостя</param>
    /// <param name="isTakeAway">Признак самовывоза</param>
    Task HandleBarcodeAsync(
        CartStoreBase cart,
        string barcode,
        int guestIdentity,
        bool isTakeAway);
}
