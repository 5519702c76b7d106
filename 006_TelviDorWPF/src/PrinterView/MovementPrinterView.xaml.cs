/*
 * Fills a movement print layout from a MovementPrintModel and returns a FlowDocument for printing.
 * Initialize writes the optional created stamp and date range, and collapses their labels and
 * values when data is missing. It then sets the comment and food point title and binds the
 * category list to Items.
 */
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Services;
using TelviDor.WPF.Services.TelviDorView.Printer;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;

namespace TelviDor.WPF.PrinterView
{
    /// <summary>
    /// Interaction logic for MovementPrinterView.xaml
    /// </summary>
    public partial class MovementPrinterView : UserControl
    {
        public MovementPrinterView()
        {
            InitializeComponent();
        }

        public FlowDocument Initialize(MovementPrintModel model)
        {
            // The stamp prints as day.month.year with 24-hour hours and minutes. When it is
            // absent, both the value and its caption are collapsed so no empty label prints.
            if (model is {Created:not null })
                CreatedDate.Text = model.Created.Value.ToString("dd.MM.yyyy HH:mm");
            else
            {
                CreatedDate.Visibility = Visibility.Collapsed;
                Created.Visibility = Visibility.Collapsed;
            }

            // The range shows only when both ends exist. If either end is missing, all four
            // elements are hidden, so a half-open range is never printed.
            if (model is { From: not null } and { To: not null })
            { 
                FromDate.Text = model.From.Value.ToString("dd.MM.yyyy");
                ToDate.Text = model.To.Value.ToString("dd.MM.yyyy");
            }
            else
            {
                FromDate.Visibility = Visibility.Collapsed;
                ToDate.Visibility = Visibility.Collapsed;
                From.Visibility = Visibility.Collapsed;
                To.Visibility = Visibility.Collapsed;
            }

            Comment.Text = model.Comment;
            FoodPoinTitle.Text = model.FoodPointTitle;

            // The comment text is assigned before this check. A null, empty or whitespace-only
            // comment collapses the whole comment block.
            if (string.IsNullOrWhiteSpace(model.Comment))
            {
                CommentTextBlock.Visibility = Visibility.Collapsed;
            }
            Items.ItemsSource = model.Categories;
            return fd;
        }
    }
}
