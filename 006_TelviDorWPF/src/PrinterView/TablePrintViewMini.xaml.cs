/*
 * Builds a printable FlowDocument receipt for a table order from a TablePrintModel and returns it.
 * Initialize first runs the two logo handlers, which look for TOP and BOT image files in the
 * PrintImageProvider.Table folder. It then removes blocks that the printer settings or empty data
 * make unnecessary and fills the text fields from the model. Next it binds the order items and
 * collapses the amount and payment rows that are zero or absent. All edits are made on the fd
 * document that is declared in the XAML, and fd is what Initialize returns.
 */
using TelviDor.Domain.Entities;
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models;
using TelviDor.WPF.PrinterView.Models;
using TelviDor.WPF.Services;
using ModernWpf.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace TelviDor.WPF.PrinterView
{
    /// <summary>
    /// Interaction logic for TablePrintViewMini.xaml
    /// </summary>
    public partial class TablePrintViewMini : UserControl
    {
        public TablePrintViewMini()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Removing blocks from fd changes the document itself, so the result depends on the state
        /// fd is in when this is called. The footer runs are appended to FooterText rather than
        /// replacing its content.
        /// </summary>
        public FlowDocument Initialize(TablePrintModel model)
        {
            LogoTopHanlder(model);
            LogoBotHandler(model);

            // When the order number is hidden, two elements are affected: the
            // ContainerForOrderNumber block is removed here, and OrderNumberContainer is collapsed
            // further down.
            if (!model.PrinterSetting.ShowOrderNumber)
            {
                fd.Blocks.Remove(ContainerForOrderNumber);
            }

            if (string.IsNullOrWhiteSpace(model.PrinterSetting.HeaderText))
            {
                fd.Blocks.Remove(HeaderContainer);
            }

            Date.Text = model.Created.ToString("dd.MM.yyyy");
            Time.Text = model.Created.ToString("HH:mm");

            WorkerName.Text = model.WorkerFIO;

            OrderNumber.Text = model.OrderNumber;
            OrderNumber.FontWeight = FontWeight.FromOpenTypeWeight(model.PrinterSetting.OrderNumberFontWeight);
            OrderNumber.FontSize = model.PrinterSetting.OrderNumberFontSize;

            if (!model.PrinterSetting.ShowOrderNumber)
            {
                OrderNumberContainer.Visibility = Visibility.Collapsed;
            }



            // The last item gets ShowLine set to false so it is drawn without the separator line
            // the other rows get. This is done before ItemsSource is bound, and an empty
            // collection leaves every item untouched.
            var lastItem = model.Collection.LastOrDefault();
            if (lastItem != null)
            {
                lastItem.ShowLine = false;
            }
         
            Collection.ItemsSource = model.Collection;

            HeaderTop.Text = model.PrinterSetting.HeaderText;
            HeaderTop.FontSize = model.PrinterSetting.HeaderFontSize;
            HeaderTop.FontWeight = FontWeight.FromOpenTypeWeight(model.PrinterSetting.HeaderFontWeight);


            // TextParser turns the footer text into inline elements. When the text is blank, the
            // whole footer block is dropped instead. The font size and weight below are applied to
            // FooterText in both cases.
            if (!string.IsNullOrWhiteSpace(model.PrinterSetting.FooterText))
            {
                var runs = TextParser.Parse(model.PrinterSetting.FooterText);
                FooterText.Inlines.AddRange(runs);
            }
            else
            {
                fd.Blocks.Remove(FooterContainer);
            }

            FooterText.FontSize = model.PrinterSetting.FooterFontSize;
            FooterText.FontWeight = FontWeight.FromOpenTypeWeight(model.PrinterSetting.FooterFontWeight);

            ServiceTextBlock.Text = "Обслуживание";
            if (model.PrinterSetting.ShowServicePercentage)
            {
                // A whole-number percentage is cast to int so it prints without a fraction. For
                // example, 10 gives "(10%):" and 12.5 gives "(12.5%):". The suffix is added
                // straight after the label with no space.
                if (model.ServicePercentage % 1 == 0)
                {
                    ServiceTextBlock.Text += $"({(int)model.ServicePercentage}%):";
                }
                else
                {
                    ServiceTextBlock.Text += $"({model.ServicePercentage}%):";
                }
            }
            else
            {
                ServiceTextBlock.Text += ":";
            }

            Comment.Text = model.Comment;
            TableTitle.Text = model.TableTitle;

            Change.Text = model.Change.FormatDecimalAnd2();
            Service.Text = model.ServiceTotal.FormatDecimalAnd2();
            ToPay.Text = model.Payed.FormatDecimalAnd2();
            Discount.Text = model.Discount.FormatDecimalAnd2();
            Cashback.Text = model.Cashback.FormatDecimalAnd2();
            VATValue.Text = model.VATTotal.FormatDecimalAnd2();


            // Each zero amount collapses both its label and its value, so that row disappears from
            // the receipt. A non-zero amount keeps both visible.
            if (model.Cashback == 0)
            {
                Cashback.Visibility = Visibility.Collapsed;
                CashbackTextBlock.Visibility = Visibility.Collapsed;
            }

            if (model.ServiceTotal == 0)
            {
                Service.Visibility = Visibility.Collapsed;
                ServiceTextBlock.Visibility = Visibility.Collapsed;
            }

            if (model.Discount == 0)
            {
                DiscountTextBlock.Visibility = Visibility.Collapsed;
                Discount.Visibility = Visibility.Collapsed;
            }

            if (model.VATTotal == 0)
            {
                VATValue.Visibility = Visibility.Collapsed;
                VATTb.Visibility = Visibility.Collapsed;
            }

            if (model.Change == 0)
            {
                ChangeTextBlock.Visibility = Visibility.Collapsed;
                Change.Visibility = Visibility.Collapsed;
            }

            if (string.IsNullOrWhiteSpace(model.Comment))
            {
                CommentTextBlock.Visibility = Visibility.Collapsed;
            }

            // Only the first payment of each method is shown. Any further cash or cashless
            // payments in the list are not printed.
            var cash = model.Payments.FirstOrDefault(x => x.PaymentMethod == PaymentMethod.Cash);
            var cashless = model.Payments.FirstOrDefault(x => x.PaymentMethod == PaymentMethod.CashLess);


            // A missing payment leaves the text as null through the null-conditional operator, and
            // the checks below then collapse that row.
            CashValue.Text = cash?.PaymentAmount.FormatDecimalAnd2();
            CardValue.Text = cashless?.PaymentAmount.FormatDecimalAnd2();


            if (cash == null)
            {
                CashTb.Visibility = Visibility.Collapsed;
                CashValue.Visibility = Visibility.Collapsed;
            }

            if (cashless == null)
            {
                CardTb.Visibility = Visibility.Collapsed;
                CardValue.Visibility = Visibility.Collapsed;
            }

            return fd;
        }

        /// <summary>
        /// Searches the folder for the first file whose name without its extension is exactly BOT,
        /// so any image extension matches. If no such file exists, the method returns early and the
        /// bottom logo block stays in the document even when ShowLogoBottom is false. Any
        /// exception, such as a missing folder or an image that cannot be read, is swallowed, and
        /// building the document continues without the logo.
        /// </summary>
        void LogoBotHandler(TablePrintModel model)
        {
            try
            {
                var directory = new System.IO.DirectoryInfo(PrintImageProvider.Table);
                var logoBotPath = directory.GetFiles().FirstOrDefault(x => System.IO.Path.GetFileNameWithoutExtension(x.Name) == "BOT");
                if (logoBotPath == null)
                {
                    return;
                }
                // The bitmap is created before the ShowLogoBottom check, so an image that cannot
                // be loaded throws here and is swallowed before the block can be removed.
                var bitmap = new BitmapImage(new Uri(logoBotPath.FullName));

                if (model.PrinterSetting.ShowLogoBottom)
                {
                    LogoBot.Height = model.PrinterSetting.LogoBottomHeigth;
                    LogoBot.Width = model.PrinterSetting.LogoBottomWidth;
                    LogoBot.Source = bitmap;
                }
                else
                {
                    fd.Blocks.Remove(LogoBotContainer);
                }
            }
            catch (Exception ex)
            {

            }
        }

        /// <summary>
        /// Mirrors LogoBotHandler for a file named TOP, applying ShowLogoTop and the top size
        /// settings to LogoTop. Without a matching file, or when an exception is swallowed,
        /// LogoTopContainer is left in the document.
        /// </summary>
        void LogoTopHanlder(TablePrintModel model)
        {
            try
            {
                var directory = new System.IO.DirectoryInfo(PrintImageProvider.Table);
                var logoTopPath = directory.GetFiles().FirstOrDefault(x => System.IO.Path.GetFileNameWithoutExtension(x.Name) == "TOP");
                if (logoTopPath == null)
                {
                    return;
                }
                var bitmap = new BitmapImage(new Uri(logoTopPath.FullName));

                if (model.PrinterSetting.ShowLogoTop)
                {
                    LogoTop.Height = model.PrinterSetting.LogoTopHeigth;
                    LogoTop.Width = model.PrinterSetting.LogoTopWidth;
                    LogoTop.Source = bitmap;
                }
                else
                {
                    fd.Blocks.Remove(LogoTopContainer);
                }
            }
            catch (Exception ex)
            {

            }
        }
    }
}
