using TelviDor.Domain.Entities.Common;

namespace TelviDor.Domain.Entities
{
    /// <summary>
    /// Look of the order display screen, split into waiting, ready and current panels that each set
    /// their own colors, padding, font size and font style.
    /// </summary>
    public class TvControlsStyle : BaseEntity
    {
        /// <summary>
        /// Colors and paddings are kept as strings and are read by the display client, not by this
        /// entity.
        /// </summary>
        public string WaitingOrdersBackgroundColorRGB { get; set; }
        /// <summary>
        /// Padding is given in left, top, right, bottom order, as the LTRB suffix says.
        /// </summary>
        public string WaitingOrderNumberPaddingLTRB { get; set; }
        /// <summary>
        /// The font style type is named for Xamarin, so these values follow that framework's font
        /// attributes.
        /// </summary>
        public FontAttributesForXamarin WaitingOrderNumberFontAttribute { get; set; }
        public int WaitingOrderNumberFontSize { get; set; }
        public string WaitingOrderNumberTextColorRGB { get; set; }

        public string ReadyOrderNumberPaddingLTRB { get; set; }
        public FontAttributesForXamarin ReadyOrderNumberFontAttribute { get; set; }
        public int ReadyOrderNumberFontSize { get; set; }
        public string ReadyOrderNumberTextColorRGB { get; set; }
        public string ReadyOrderNumberBackgroundColorRGB { get; set; }

        public string CurrentOrderNumberBackgroundColorRGB { get; set; }
        public string CurrentOrderNumberTextColorRGB { get; set; }
        public string CurrentOrderNumberPaddingLTRB { get; set; }
        public int CurrentOrderNumberFontSize { get; set; }
        public FontAttributesForXamarin CurrentOrderNumberFontAttribute { get; set; }

        #region Variable Display And Column Count

        /// <summary>
        /// Количество заказов которые будут отображаться в плитке ожидающие заказы
        /// </summary>
        public int WaitingOrdersDisplayCount { get; set; }

        /// <summary>
        /// Количество заказов которые будут отображаться в плитке готовые заказы
        /// </summary>
        public int ReadyOrdersDisplayCount { get; set; }

        /// <summary>
        /// На сколько % в ширину будет занимать плитка OrderWaiting
        /// </summary>
        public string WaitingOrdersControlWidth { get; set; }

        /// <summary>
        /// На сколько % в высоту будет занимать плитка CurrentOrder
        /// </summary>
        public string CurrentOrderControlHeight { get; set; }

        /// <summary>
        /// Сколько колонок будет в плитке ожидающие заказы WaitingOrderControl
        /// </summary>
        public int WaitingOrdersColumnsCount { get; set; }

        /// <summary>
        /// Сколько колонок будет в плитке готовые заказы ReadyOrdersControl
        /// </summary>
        public int ReadyOrdersColumnsCount { get; set; }

        #endregion

        #region Headers

        /// <summary>
        /// Отображаемый текст в верхнем хедаре OrderWaitingControl
        /// </summary>
        public string WaitingOrdersHeaderText { get; set; }

        /// <summary>
        /// Отображаемый текст в хедаре ReadyOrdersControl
        /// </summary>
        public string ReadyOrdersHeaderText { get; set; }
        /// <summary>
        /// The current panel's header text carries no summary, unlike the headers of the other two
        /// panels.
        /// </summary>
        public string CurrentOrdersHeaderText { get; set; }

        public int WaitingOrdersHeaderTextFontSize { get; set; }
        /// <summary>
        /// Header font sizes are named inconsistently across the panels, so match each name exactly
        /// when binding.
        /// </summary>
        public int ReadyOrdersTextHeaderFontSize { get; set; }
        public int CurrentOrdersTextHeaderFontSize { get; set; }

        public FontAttributesForXamarin WaitingOrdersTextHeaderFontAttribute { get; set; }
        public FontAttributesForXamarin ReadyOrdersTextHeaderFontAttribute { get; set; }
        /// <summary>
        /// For the current panel, the header style property is named after the order number, not
        /// after the panel.
        /// </summary>
        public FontAttributesForXamarin CurrentOrderNumberTextHeaderFontAttribute { get; set; }

        public string WaitingOrderNumberTextHeaderColorRGB { get; set; }
        public string CurrentOrderNumberTextHeaderColorRGB { get; set; }
        public string ReadyOrderNumberTextHeaderColorRGB { get; set; }
        #endregion

        /// <summary>
        /// минута после которой заказ перестанет быть "Текущим заказом номер"
        /// </summary>
        public int OrderLiveTimeInMinutes { get; set; }

        /// <summary>
        /// Путь до аудио файла который будет играться при смене заказа на Текущий заказ
        /// </summary>
        public string SoundPath { get; set; }

        /// <summary>
        /// Тип платформы с которого заходят на сервер, указывать Desctop, Android, UWP
        /// </summary>
        public TvType TvType { get; set; }
    }
}
