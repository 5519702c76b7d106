/*
 * Fills a barcode print layout with an order item's order number and product title, then returns
 * the control's fd flow document for printing.
 */
using TelviDor.Shared.DTO;
using System.Windows.Controls;

namespace TelviDor.WPF.PrinterView
{
    /// <summary>
    /// Interaction logic for BarCodePrint.xaml
    /// </summary>
    public partial class BarCodePrint : UserControl
    {
        public BarCodePrint()
        {
            InitializeComponent();
        }

        public System.Windows.Documents.FlowDocument Initialize(OrderItemBarCodeModel model)
        {
            OrderNumber.Text = model.OrderNumber;
            ProductTitle.Text = model.ProductTitle;
            return fd;
        }
    }
}
