/*
 * Fills an orders-by-type print layout with the period bounds, grand totals and rows, then returns
 * the document for printing.
 */
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.PrinterView.Models;
using System;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TelviDor.WPF.PrinterView
{
    /// <summary>
    /// Interaction logic for OrderByTypePrintView.xaml
    /// </summary>
    public partial class OrderByTypePrintView : UserControl
    {
        public OrderByTypePrintView()
        {
            InitializeComponent();
        }

        public FlowDocument Initialize(OrdersByTypePrintModel model)
        {
            From.Text = model.From.ToString("dd.MM.yyyy HH:mm");
            To.Text = model.To.ToString("dd.MM.yyyy HH:mm");
            // Both totals are summed here over the whole collection rather than read from the
            // model. An empty collection yields zero for each sum.
            Total.Text = model.Collection.Sum(x => x.Total).FormatDecimal();
            TotalCount.Text = model.Collection.Sum(x => x.Count).FormatDouble();
            Items.ItemsSource = model.Collection;
            return fd;
        }

    }
}
