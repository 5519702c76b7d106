/*
 * Builds a CartOrderStore preloaded with a fixed sample order and table title, so a populated
 * store is available without real order data.
 */
using TelviDor.Shared.DTO;
using TelviDor.WPF.Stores;
using System;

namespace TelviDor.WPF.Extenstions
{
    public static class CartOrderStoreExtension
    {
        public static CartOrderStore FillFake()
        {
            CartOrderStore store = new CartOrderStore();
            store.SetOrder(new OrderWithRemovedOrderItemDto
            {
                Total = 100000M,
                CustomerAddress = "Кинап",
                CustomerPhoneNumber = "+998000000000",
                Created = DateTime.Now,
                OrderNumber = DateTime.Now.Second.ToString(),
                PayedTotal = 100000M,
                Comment = "ПРИМЕР ЧЕКА И НЕ ЯВЛЯЕТСЯ ОРИГИНАЛОМ"
            });
            store.SetTableTitle("1 Стол");

            return store;
        }
    }
}
