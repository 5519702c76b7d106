/*
 * Fills the flow document declared in the paired XAML with one delivery order's data and returns
 * it for printing. Initialize is the entry point. It first lets the two logo handlers load a TOP
 * or BOT image from the delivery image folder, or remove the logo block. It then removes or
 * collapses sections based on printer settings and on zero or blank values, and fills the payment
 * rows last. The control changes its own document, so each instance suits one receipt: a second
 * Initialize would add the footer runs again.
 */
using TelviDor.Domain.Enumerations;
using TelviDor.Shared.DTO;
using TelviDor.WPF.Extenstions;
using TelviDor.WPF.Models;
using TelviDor.WPF.PrinterView.Models;
using TelviDor.WPF.Services;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media.Imaging;

namespace TelviDor.WPF.PrinterView
{
    /// <summary>
    /// Interaction logic for OthersPrintViewMini.xaml
    /// </summary>
    public partial class OthersPrintViewMini : UserControl
    {
        public OthersPrintViewMini()
        {
            InitializeComponent();
        }

        public FlowDocument Initialize(DeliverPrintModel model)
        {
            // Logos come first. Each handler returns early, without removing its block, when no
            // matching file exists, so a hidden-logo setting only takes effect if the image file
            // is present.
            LogoBotHandler(model);
            LogoTopHandler(model);

            // Two different elements depend on ShowOrderNumber: this block is removed from the
            // document, and OrderNumberContainer is collapsed further down.
            if (!model.PrinterSetting.ShowOrderNumber)
            {
                fd.Blocks.Remove(ContainerForOrderNumber);
            }

            if (string.IsNullOrWhiteSpace(model.PrinterSetting.HeaderText))
            {
                fd.Blocks.Remove(HeaderContainer);
            }

            // The door-delivery marker follows the address after a space; when it is empty the
            // address keeps a trailing space.
            string toTheDoor = model.ToTheDoor ? "(до двери)" : "";

            OrderType.Text = $"{model.OrderType}";
            Address.Text = $"{model.CustomerAddress} {toTheDoor}";
            PhoneNumber.Text = model.CustomerPhoneNumber.FormatPhoneNumber();
            DateRun.Text = $"{model.Created.ToString("dd.MM.yyyy")}";
            TimeRun.Text = $"{model.Created.ToString("HH:mm")}";
            WorkerPrintedName.Text = $"{model.WorkerFIO}";

            OrderNumber.Text = $"{model.OrderNumber}";
            // FontWeight.FromOpenTypeWeight throws for values outside 1 to 999, so the setting
            // must stay in that range.
            OrderNumber.FontWeight = FontWeight.FromOpenTypeWeight(model.PrinterSetting.OrderNumberFontWeight);
            OrderNumber.FontSize = model.PrinterSetting.OrderNumberFontSize;

            if (!model.PrinterSetting.ShowOrderNumber)
            {
                OrderNumberContainer.Visibility = Visibility.Collapsed;
            }

            // Clearing ShowLine on the last item, before the list is bound, drops the separator
            // after the final row. An empty collection skips this step.
            var last = model.Collection.LastOrDefault();
            if (last != null)
            {
                last.ShowLine = false;
            }

            Collection.ItemsSource = model.Collection;

            HeaderTop.Text = model.PrinterSetting.HeaderText;
            HeaderTop.FontSize = model.PrinterSetting.HeaderFontSize;
            HeaderTop.FontWeight = FontWeight.FromOpenTypeWeight(model.PrinterSetting.HeaderFontWeight);

            if (!string.IsNullOrWhiteSpace(model.PrinterSetting.FooterText))
            {
                // TextParser turns the footer text into inlines, which are appended to whatever
                // inlines FooterText already holds.
                var footerRuns = TextParser.Parse(model.PrinterSetting.FooterText);
                FooterText.Inlines.AddRange(footerRuns);
            }
            
            VATValue.Text = $"{model.VATTotal.FormatDecimalAnd2()}";
            // The VAT text is always set, but both VAT elements are collapsed when the total is
            // exactly zero.
            if(model.VATTotal == 0m)
            {
                VATValue.Visibility = Visibility.Collapsed;
                VATTb.Visibility = Visibility.Collapsed;
            }

            FooterText.FontSize = model.PrinterSetting.FooterFontSize;
            FooterText.FontWeight = FontWeight.FromOpenTypeWeight(model.PrinterSetting.FooterFontWeight);

            Comment.Text = $"{model.Comment}";
            ToPay.Text = model.ToPay.FormatDecimalAnd2();
            Change.Text = model.Change.FormatDecimalAnd2();
            DeliverPriceBottom.Text = model.DeliverPrice.FormatDecimalAnd2();
            Discount.Text = model.Discount.FormatDecimalAnd2();
            Cashback.Text = model.Cashback.FormatDecimalAnd2();
            
            // Cashback, discount and change are hidden only when exactly zero, so negative values
            // still print.
            if(model.Cashback == 0m) 
            {
                Cashback.Visibility = Visibility.Collapsed;
                CashbackTextBlock.Visibility = Visibility.Collapsed;
            }

            // Delivery price is hidden at zero or below, unlike the other amounts.
            if (model.DeliverPrice <= 0m)
            {
                DeliverTextBlockBottom.Visibility = Visibility.Collapsed;
                DeliverPriceBottom.Visibility = Visibility.Collapsed;
            }

            if (model.Discount == 0m)
            {
                DiscountTextBlock.Visibility = Visibility.Collapsed;
                Discount.Visibility = Visibility.Collapsed;
            }

            if(model.Change == 0m)
            {
                ChangeTextBlock.Visibility = Visibility.Collapsed;
                Change.Visibility = Visibility.Collapsed;
            }

            if(string.IsNullOrWhiteSpace(model.CustomerAddress)) 
            {
                AddressTextBlock.Visibility = Visibility.Collapsed;
            }

            if(string.IsNullOrWhiteSpace(model.CustomerPhoneNumber))
            {
                PhoneTextBlock.Visibility = Visibility.Collapsed;
            }

            if(string.IsNullOrWhiteSpace(model.Comment))
            {
                CommentTextBlock.Visibility = Visibility.Collapsed;
            }

            // This runs after the generic checks, so for Payme orders it wins. The amount to pay
            // prints as "0" whatever ToPay held, and the delivery rows stay hidden even with a
            // positive price.
            if (model.IsPayme)
            {
                ToPay.Text = "0";
                PaymentMethodContainer.Visibility = Visibility.Visible;
                DeliverTextBlockBottom.Visibility = Visibility.Collapsed;
                DeliverPriceBottom.Visibility = Visibility.Collapsed;
            }

            // Only the first payment of each method is shown. With two cash entries of 50 and 30,
            // only 50 prints.
            var cashPayment = model.Payments.FirstOrDefault(x => x.PaymentMethod == PaymentMethod.Cash);
            var cardPayment = model.Payments.FirstOrDefault(x => x.PaymentMethod == PaymentMethod.Card);

            // With no payment of that method the text becomes null, and the rows are collapsed
            // just below.
            CashValue.Text = cashPayment?.PaymentAmount.FormatDecimalAnd2();
            CardValue.Text = cardPayment?.PaymentAmount.FormatDecimalAnd2();

            if(cashPayment == null)
            {
                CashTb.Visibility = Visibility.Collapsed;
                CashValue.Visibility = Visibility.Collapsed;
            }

            if(cardPayment == null)
            {
                CardTb.Visibility = Visibility.Collapsed;
                CardValue.Visibility = Visibility.Collapsed;
            }

            return fd;
        }

        /// <summary>
        /// Looks for the first file whose name without extension is exactly "BOT", with any
        /// extension, in the order GetFiles returns them. The image is built even when the setting
        /// hides the logo. Any exception, such as a missing folder or an unreadable image, is
        /// swallowed, which leaves the logo block in its current state.
        /// </summary>
        private void LogoBotHandler(DeliverPrintModel model)
        {
            try { 
                var dirInfo = new DirectoryInfo(PrintImageProvider.Deliver);
                var fileinfo = dirInfo.GetFiles().FirstOrDefault(x => Path.GetFileNameWithoutExtension(x.Name) == "BOT");
                if (fileinfo == null)
                { 
                    return; 
                }

                BitmapImage bitmapImage = new BitmapImage(new Uri(fileinfo.FullName));

                if (model.PrinterSetting.ShowLogoBottom)
                {
                    LogoBot.Height = model.PrinterSetting.LogoBottomHeigth;
                    LogoBot.Width = model.PrinterSetting.LogoBottomWidth;
                    LogoBot.Source = bitmapImage; 
                }
                else
                {
                    fd.Blocks.Remove(LogoBotContainer);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Mirrors LogoBotHandler for a file named exactly "TOP" and the top logo settings, with
        /// the same early return and the same swallowed exceptions.
        /// </summary>
        private void LogoTopHandler(DeliverPrintModel model)
        {
            try
            {
                var dirInfo = new DirectoryInfo(PrintImageProvider.Deliver);
                var fileinfo = dirInfo.GetFiles().FirstOrDefault(x => Path.GetFileNameWithoutExtension(x.Name) == "TOP");
                if (fileinfo == null)
                {
                    return;
                }

                BitmapImage bitmapImage = new BitmapImage(new Uri(fileinfo.FullName));

                if (model.PrinterSetting.ShowLogoTop)
                {
                    LogoTop.Height = model.PrinterSetting.LogoTopHeigth;
                    LogoTop.Width = model.PrinterSetting.LogoTopWidth;
                    LogoTop.Source = bitmapImage;
                }
                else
                {
                    fd.Blocks.Remove(LogoTopContainer);
                }
            }
            catch(Exception) 
            { 
            }

        }
    }
}
