/*
 * Builds a personal order receipt. Initialize first tries to load a top logo, then fills the date,
 * time, worker names, order number, item list, comment and money totals; the order number's weight
 * and size come from the model's printer settings. LogoTopHanlder searches the
 * PrintImageProvider.Table folder for a file whose name without extension is TOP. When it finds
 * one, it sizes LogoTop from printer settings. Any exception during this lookup is swallowed, so
 * the receipt still prints without a logo.
 */
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Services;
using System;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace TelviDor.WPF.PrinterView
{
    /// <summary>
    /// Interaction logic for PersonalOrderPrintView.xaml
    /// </summary>
    public partial class PersonalOrderPrintView : UserControl
    {
        public PersonalOrderPrintView()
        {
            InitializeComponent();
        }

        public FlowDocument Initialize(PersonalOrderModel model)
        {
            LogoTopHanlder(model);

            Date.Text = model.Created.ToString("dd.MM.yyyy");
            Time.Text = model.Created.ToString("HH:mm");
            WorkerName.Text = model.WorkerFIO;
            OrderNumber.Text = model.OrderNumber;
            // The setting is read as an OpenType weight, where for example 400 is normal and 700
            // is bold.
            OrderNumber.FontWeight = FontWeight.FromOpenTypeWeight(model.PrinterSetting.OrderNumberFontWeight);
            OrderNumber.FontSize = model.PrinterSetting.OrderNumberFontSize;
            ToWorkerName.Text = model.ToWorkerName;
            // Clearing ShowLine on the last item means no separator follows the final row. This
            // changes the model's own item. An empty collection skips the step.
            var last = model.Collection.LastOrDefault();
            if (last != null)
            {
                last.ShowLine = false;
            }
            Collection.ItemsSource = model.Collection;
            Comment.Text = model.Comment;
            Total.Text = model.Total.FormatDecimal();
            PayedTotal.Text = model.ToPay.FormatDecimal();
            Discount.Text = model.Discount.FormatDecimal();

            if (string.IsNullOrWhiteSpace(model.Comment))
            {
                CommentTextBlock.Visibility = Visibility.Collapsed;
            }

            return fd;
        }

        private void LogoTopHanlder(PersonalOrderModel model)
        {
            try
            {
                var directory = new DirectoryInfo(PrintImageProvider.Table);
                var files = directory.GetFiles();

                var logo = files.FirstOrDefault(x => Path.GetFileNameWithoutExtension(x.Name) == "TOP");
                if (logo is null) return;

                var img = new BitmapImage(new Uri(logo.FullName));
                LogoTop.Height = model.PrinterSetting.LogoTopHeigth;
                LogoTop.Width = model.PrinterSetting.LogoTopWidth;
                LogoTop.Source = img;
            }
            catch (Exception)
            {
            }
        }

    }
}
