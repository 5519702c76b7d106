using System;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Kind of order. The numbers are stored and shared with PrinterView (the OrderType columns of
    /// printer settings and number providers were the PrinterView columns): 0 table, 1 take-away,
    /// 2 delivery, 4 pre-order, 8 call centre. Call-centre and kiosk orders add their bit to the
    /// take-away, delivery or hall value, so 9 and 10 are call-centre orders and 17 and 20 kiosk
    /// orders; the kiosk and the order screens read 4 as an order eaten in the hall without a table
    /// (HallOrders). Other names the code uses for the same kinds are aliases; the remaining kinds
    /// take bits of their own.
    /// </summary>
    [Flags]
    public enum OrderType
    {
        Table = 0,
        TakeAway = 1,
        Delivery = 2,
        PreOrder = 4,
        CallCenter = 8,
        KioskOrder = 16,
        QrCode = 32,
        Online = 64,
        External = 128,
        WorkerPersonalOrder = 256,
        LocalOrder = 512,
        TableOrder = 1024,
        Virtual = 2048,
        AggregatorOrder = 4096,
        Gift = 8192,
        Returned = 16384,
        WebBackend_SaveToOpenOrderOnly = 32768,
        Driveoff = 131072,
        OrderBackWork = 262144,
        ReturnOrder = 524288,
        OrderNotPayed = 1048576,
        Individual = 2097152,
        RestOrder = 4194304,

        CallCenterDelivery = CallCenter | Delivery,
        KioskTakeAway = KioskOrder | TakeAway,
        KioskHall = KioskOrder | PreOrder,
        HallOrders = PreOrder,
        TakeAwayPackage = TakeAway | 65536,
        TakeAwayNoPackage = TakeAway,

        DineIn = Table,
        Hall = Table,
        HallOrder = Table,
        Halll1 = Table,
        InTable = Table,
        ToTable = Table,
        Inside = Table,
        InSite = Table,
        AtTheInstitution = Table,
        Dineon = Table,
        OpenTable = Table,
        DineInOpen = Table,
        RestaurantOrder = Table,
        Order = Table,
        Common = Table,
        Restaurant = Table,
        Sale = Table,
        SaleOrder = Table,
        Normal = Table,
        Takeaway = TakeAway,
        takeAway = TakeAway,
        Pickup = TakeAway,
        FromRestaurant = TakeAway,
        Deliver = Delivery,
        delivery = Delivery,
        Remote = Delivery,
        Courier = Delivery,
        FromCallCenter = CallCenter,
        Call = CallCenter,
        Kiosk = KioskOrder,
        PersonalWorkerOrder = WorkerPersonalOrder,
    }
}
