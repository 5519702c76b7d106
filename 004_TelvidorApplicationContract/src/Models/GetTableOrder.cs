using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;

using System;
using System.Collections.Generic;

namespace Telvidor.Application.Contract.Models
{
    //Данные для отображения столиков на экране, на панели внесения заказов
    public class GetTableOrder    // Информация о столиках с заказом
    {
        /// <summary>
        /// Hall data for the order-entry screen: its tables with their orders, plus the other
        /// layout elements.
        /// </summary>
        public int Id { get; set; }

        public decimal Percent { get; set; }

        public string HallTitle { get; set; }

        public bool HasActiveLayout { get; set; }

        public List<TableOrderData> TableOrderDatas { get; set; }

        public List<ElementPosition> OtherElements { get; set; }
    }

    //Данные заказа для отображения столиков на экране
    public class TableOrderData
    {
        // Дата создавния заказа.
        public DateTime CreatedAt { get; set; }

        // Приоритет приготовления пищи в заказе.
        public int Priority { get; set; }

        // ID столика, на котором создан этот заказ 
        public int TableModelId { get; set; }

        // Название столика
        public string TableTitle { get; set; }

        /// <summary>
        /// Hall that the table belongs to.
        /// </summary>
        public int HallId { get; set; }

        // Если есть активный или неактивный заказ, то true. Если заказа нет, то false
        public bool HasOrder { get; set; }

        // Количество гостей в заезе
        public int GuestCount { get; set; }

        // Identity колонка гостя, если заказ с типом Столы.
        // Если заказ не со столов, то тут всегда 0
        public int GuestIdentity { get; set; }

        // Состояние заказа на отображение - был ли Напечатан заказ или нет? True/ False
        public bool Printed { get; set; }

        public bool IsChildOrder { get; set; }

        public bool IsUnioned { get; set; }

        public decimal ServiceCost { get; set; }

        public string Comment { get; set; }

        public GetOrderServiceDto Service { get; set; }

        public ElementPosition LayoutPosition { get; set; }

        public bool HaveOtherOrders { get; set; }

        /// <summary>
        /// Nullable: it stays null when no default service applies.
        /// </summary>
        public int? DafaultServiceId { get; set; }

        public int? WaiterId { get; set; }

        public int OrderId { get; set; }

        public string OrderNumber { get; set; }

        public string WaiterName { get; set; }

        public decimal Total { get; set; }

        public ExternalOrderType ExternalOrderType { get; set; }

        public ExternalPaymentStatus ExternalPaymentStatus { get; set; }

        public string ExternalName { get; set; }

        /// <summary>
        /// May be null for a table that is not unioned.
        /// </summary>
        public IEnumerable<int> UnionedTablesIdList { get; set; }
    }

    /// <summary>
    /// Position and style of one element on the hall layout; the units of X, Y, Width and Height
    /// are not set here.
    /// </summary>
    public class ElementPosition
    {
        public string Content { get; set; }

        public double X { get; set; }

        public double Y { get; set; }

        public double Width { get; set; }

        public double Height { get; set; }

        public double Rotation { get; set; }

        public int ZIndex { get; set; }

        public int FontSize { get; set; }

        public string BackgroundColor { get; set; }

        public string ForegroundColor { get; set; }

        public string BorderColor { get; set; }

        public int CornerRadius { get; set; }

        public int CornerThickness { get; set; }

        public LayoutElementType ElementType { get; set; }
    }
}
