/*
 * Prints kitchen tickets through System.Drawing. Print splits one incoming model into copies per
 * printer and per take-away flag, and optionally into positive and cancelled copies. PrintInner
 * sends each copy to its named printer, and Draw lays out the page from top to bottom. Draw
 * renders the header, DrawTable sizes the count column, HandleDefaultItems groups rows by guest,
 * DrawItem wraps each product and its combo children, and DrawPosition places one title line plus
 * an optional count. Each drawing step takes the running vertical position and returns or advances
 * it, and fonts and switches are fixed at construction.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using System.Text;
using TelviDor.Domain.Entities;
using Telvidor.Printing.Models;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace Telvidor.Printing.Services
{
    public class KitchenPrintService : IKitchenPrintService
    {
        public const int ProductTitleHeigth = 26;
        private Font _printFont;
        private Font _canceledTitleFont;
        private Font _orderTypeFont;
        private readonly Font _printProductFont;
        private readonly Font _printComboProductFont;
        private Brush _brush;
        private Font _orderNumberFont;
        private readonly ILogger<KitchenPrintService> _logger;
        /// <summary>
        /// Set in the constructor from cached settings; when true, Draw prints a non-blank
        /// HallTitle below the order type.
        /// </summary>
        public bool PrintHallTitle { get; set; }

        /// <summary>
        /// When true, Print sends positive-quantity items and zero-or-negative items as separate
        /// tickets.
        /// </summary>
        public bool SplitCanceledCheque { get; set; }
        /// <summary>
        /// Defaults to true; shows a header for each guest group unless any item on the ticket is
        /// take-away.
        /// </summary>
        public bool PrintGuestIdentity { get; set; } = true;

        /// <summary>
        /// Defaults to true; combo children are drawn under their parent only when this is set.
        /// </summary>
        public bool PrintComboItems { get; set; } = true;
        public KitchenPrintService(ILogger<KitchenPrintService> logger,
            IMemoryCache memoryCache)
        {
            // These defaults apply when the cache has no settings entry; otherwise every size and
            // style below is overridden from it.
            FontStyle orderNumberFontType = FontStyle.Bold,
                productFontType = FontStyle.Bold,
                orderTypeFontType = FontStyle.Bold,
                othersFontType = FontStyle.Regular;
            var productFontSize = 16;
            var comboTitleSize = productFontSize - 2;
            var orderNumberHeight = 16;
            var orderTypeFontSize = 16;
            var othersFontSize = 12;

            // Settings are read only once, here, so a cache change after construction does not
            // affect this instance's fonts or switches.
            if (memoryCache.TryGetValue("PrinterKitchenSetting", out PrinterKitchenSetting printerKitchenSetting))
            {
                // Integer settings are cast straight to FontStyle flags, so their values must
                // match that enum's bit values.
                productFontType = (FontStyle) printerKitchenSetting.ProductFontType;
                productFontSize = printerKitchenSetting.ProductFontSize;

                orderNumberFontType = (FontStyle) printerKitchenSetting.OrderNumberFontType;
                orderNumberHeight = printerKitchenSetting.OrderNumberFontSize;

                orderTypeFontSize = printerKitchenSetting.OrderTypeFontSize;
                orderTypeFontType = (FontStyle) printerKitchenSetting.OrderTypeFontType;
                
                othersFontType = (FontStyle) printerKitchenSetting.OthersFontType;
                othersFontSize = printerKitchenSetting.OthersFontSize;
                PrintHallTitle = printerKitchenSetting.PrintHallTitle;
                
                SplitCanceledCheque = printerKitchenSetting.SplitCanceledCheque;

                // Combo lines use a font two points smaller than products. A product size of 2 or
                // less would give zero or less, so 12 is used instead.
                comboTitleSize = printerKitchenSetting.ProductFontSize - 2;
                if (comboTitleSize <= 0)
                {
                    comboTitleSize = 12;
                }

                PrintGuestIdentity = printerKitchenSetting.DisplayGuestIdentity;
                PrintComboItems = printerKitchenSetting.PrintComboItems;
            }
            
            _logger = logger;
            _printFont = new Font("Arial", othersFontSize, othersFontType);
            _orderTypeFont = new Font("Arial", orderTypeFontSize, orderTypeFontType);
            _printProductFont = new Font("Arial", productFontSize, productFontType);
            _printComboProductFont = new  Font("Arial", comboTitleSize, FontStyle.Bold);
            _orderNumberFont = new Font("Arial", orderNumberHeight, orderNumberFontType);
            // The heading for fully cancelled tickets always uses this fixed 18-point bold font,
            // whatever the settings say.
            _canceledTitleFont = new Font("Arial", 18, FontStyle.Bold);
            _brush = Brushes.Black;
        }

        /// <summary>
        /// Splits the model into tickets. For example, items for printers A and B, where B has both
        /// take-away and dine-in items, give three tickets: A, B take-away and B dine-in. Each
        /// ticket carries the original header fields.
        /// </summary>
        public void Print(KitchenPrintModel model)
        {
            var models = model.Models.GroupBy(x => x.PrinterName);
            foreach (var g in models)
            {
                var takeAwayGroups = g.ToList().GroupBy(f => f.IsTakeAway);
                foreach (var takeAwayGroup in takeAwayGroups)
                {
                    var kitchenPrintModel = new KitchenPrintModel()
                    {
                        WorkerMadeOperationName = model.WorkerMadeOperationName,
                        Models = takeAwayGroup.ToList(),
                        Created = model.Created,
                        OrderNumber = model.OrderNumber,
                        OrderType = model.OrderType,
                        PrinterName = g.Key,
                        Comment = model.Comment,
                        WorkerCreatedOrderName = model.WorkerCreatedOrderName,
                        HallTitle = model.HallTitle
                    };
                    // A zero quantity falls in with the negatives, because the key is CountOrTotal
                    // > 0. The same model object is reused for both groups; this works because
                    // PrintInner prints synchronously, so its PrintPage handler has finished
                    // reading Models before the next assignment.
                    if (SplitCanceledCheque)
                    {
                        var canceledSplitGroups = kitchenPrintModel.Models.ToList().GroupBy(x => x.CountOrTotal > decimal.Zero);
                        foreach (var canceledSplitGroup in canceledSplitGroups)
                        {
                            kitchenPrintModel.Models = canceledSplitGroup.ToList();
                            PrintInner(kitchenPrintModel);
                        }

                        // Skips the unsplit print below so that the group is not printed twice.
                        continue;
                    }

                    PrintInner(kitchenPrintModel);
                }
            }
        }

        /// <summary>
        /// Prints one ticket on the printer named in the model. Failures from the print call are
        /// logged and swallowed, so one bad printer does not stop the remaining tickets in Print's
        /// loops.
        /// </summary>
        public void PrintInner(KitchenPrintModel kitchenPrintModel)
        {
            using (var printDoc = new PrintDocument())
            {
                printDoc.PrinterSettings.PrinterName = kitchenPrintModel.PrinterName;
                // The handler never sets HasMorePages, so each ticket is a single page.
                printDoc.PrintPage += (sender, e) => { Draw(kitchenPrintModel, e); };
                try
                {
                    printDoc.Print();
                }
                catch (InvalidPrinterException ex)
                {
                    _logger.LogError("Error while print kitchen order InvalidPrinterException {0}", ex.Message);
                }
                catch (Exception ex)
                {
                    _logger.LogError("Error while print kitchen order Exception {0}", ex.Message);
                }
            }
        }

        /// <summary>
        /// Draws the header lines, then the item table between two rules, then the comment.
        /// currentY carries the running vertical position, and each drawn line adds its measured
        /// height. Any exception is logged and the page is left partly drawn.
        /// </summary>
        private void Draw(KitchenPrintModel model, PrintPageEventArgs e)
        {
            try
            {
                // Any negative quantity marks the ticket as holding cancelled positions, which
                // adds the order creator's name to the header.
                var isCanceledPosition = model.Models.Any(x => x.CountOrTotal < decimal.Zero);
                const float margin = 10f;
                var yPos = 5f;
                var paperWidth = e.PageBounds.Width;
                var currentY = yPos;
                
                // A fixed suffix is appended to the order type when any item is take-away; after
                // Print's split, that means all of the ticket's items are take-away.
                var additionalTitle = model.Models.Any(f => f.IsTakeAway) ? "-СОБОЙ" : "";
                var orderTypeSize = e.Graphics.MeasureString(model.OrderType  + additionalTitle, _orderTypeFont);
                // Centers the order type horizontally on the page width.
                var orderTypeXPos = paperWidth / 2 - orderTypeSize.Width / 2;
                e.Graphics.DrawString(model.OrderType + additionalTitle, _orderTypeFont, _brush, orderTypeXPos, currentY, new StringFormat());

                var typeSize = e.Graphics.MeasureString(model.OrderType, _orderTypeFont);
                currentY += typeSize.Height;
                
                if (PrintHallTitle && !string.IsNullOrWhiteSpace(model.HallTitle))
                {
                    e.Graphics.DrawString(model.HallTitle, _orderNumberFont, _brush, margin, currentY,
                        new StringFormat());
                    typeSize = e.Graphics.MeasureString(model.OrderType, _orderNumberFont);
                    currentY += typeSize.Height;
                }
                
                var number = $"N# {model.OrderNumber}";

                e.Graphics.DrawString(number, _orderNumberFont, _brush, margin, currentY, new StringFormat());

                typeSize = e.Graphics.MeasureString(model.OrderType, _orderNumberFont);
                currentY += typeSize.Height;

                var actionUser = $"Выполнен:{model.WorkerMadeOperationName}";
                e.Graphics.DrawString(actionUser, _printFont, _brush, margin, currentY, new StringFormat());
                typeSize = e.Graphics.MeasureString(actionUser, _printFont);
                currentY += typeSize.Height;

                if (isCanceledPosition)
                {
                    var createUser = $"Заказ создан:{model.WorkerCreatedOrderName}";
                    e.Graphics.DrawString(createUser, _printFont, _brush, margin, currentY, new StringFormat());
                    typeSize = e.Graphics.MeasureString(createUser, _printFont);
                    currentY += typeSize.Height;
                }

                var serverActionTime = model.Created.ToString("dd.MM.yyyy | HH:mm:ss");

                e.Graphics.DrawString(serverActionTime, _printFont, _brush, margin, currentY, new StringFormat());
                typeSize = e.Graphics.MeasureString(serverActionTime, _printFont);
                currentY += typeSize.Height;

                // All() is true for an empty list, so the Any() check keeps the cancelled heading
                // off an empty ticket. The heading appears only when every item is negative.
                if (model.Models.All(t => t.CountOrTotal < decimal.Zero) && model.Models.Any())
                {
                    var canceledTitle = "ОТМЕНЕНО";
                    e.Graphics.DrawString(canceledTitle, _canceledTitleFont, _brush, margin, currentY,
                        new StringFormat());
                    typeSize = e.Graphics.MeasureString(canceledTitle, _canceledTitleFont);
                    currentY += typeSize.Height;
                }

                e.Graphics.DrawLine(new Pen(_brush), 0, currentY, paperWidth, currentY);
                // DrawTable returns the y just below the last row, so the closing rule lands under
                // the table.
                currentY = DrawTable(model.Models, e.Graphics, currentY, paperWidth);
                e.Graphics.DrawLine(new Pen(_brush), 0, currentY, paperWidth, currentY);

                if (!string.IsNullOrWhiteSpace(model.Comment))
                {
                    // The comment wraps inside a box 100 units tall that starts at the current y,
                    // drawn in the product font.
                    var totalCommentHeight = new RectangleF(margin, currentY, paperWidth, 100);
                    e.Graphics.DrawString(model.Comment, _printProductFont, _brush, totalCommentHeight);
                }
            }
            catch (Exception ex)
            {
                _logger.LogError(string.Format("Error while printing {0}", ex), Array.Empty<object>());
            }
        }

        /// <summary>
        /// Sizes the count column from the longest formatted quantity, counting combo children too,
        /// and leaves the rest of a fixed 270-unit width for titles. For example, if the widest
        /// count measures 30, titles wrap at 240 and counts start at 250.
        /// </summary>
        private float DrawTable(IEnumerable<TitleCountModel> items,
            Graphics g,
            float yPos,
            float paperWidth)
        {
            var mostBigCount = items.FirstOrDefault().CountOrTotalToPrint;
            var maxLenghtCount = 0;
            foreach (var item in items)
            {
                if (item.CountOrTotalToPrint.Length > maxLenghtCount)
                {
                    maxLenghtCount = item.CountOrTotalToPrint.Length;
                    mostBigCount = item.CountOrTotalToPrint;
                }

                if (item.IsCombo && item.ComboItems != null)
                {
                    foreach (var combo in item.ComboItems)
                    {
                        if (combo.CountOrTotalToPrint.Length > maxLenghtCount)
                        {
                            maxLenghtCount = combo.CountOrTotalToPrint.Length;
                            mostBigCount = combo.CountOrTotalToPrint;
                        }
                    }
                }
            }

            var countWidthSize = g.MeasureString(mostBigCount.ToString(), _printProductFont);
            var countWidth = countWidthSize.Width;
            var maxWidth = 270 - countWidth;

            return HandleDefaultItems(items, g, yPos, maxWidth, countWidth, paperWidth);
        }

        /// <summary>
        /// Draws rows grouped by guest number in ascending order and returns the y below the last
        /// row. A guest header, plus a blank row after each group, is added only when guest display
        /// is on and no item is take-away.
        /// </summary>
        private float HandleDefaultItems(
            IEnumerable<TitleCountModel> items, 
            Graphics g, 
            float yPos,
            float maxWidth,
            float countWidth, 
            float paperWidth)
        {
            var isAnyTakeAway = items.Any(f => f.IsTakeAway);
            const float cellPadding = 5f;
            // Single-line heights in each font; every wrapped line advances the row by this fixed
            // step.
            var titleHeight = g.MeasureString("Sample", _printProductFont, (int)maxWidth).Height;
            var comboTitleHeight = g.MeasureString("Combo", _printComboProductFont, (int)maxWidth).Height;
            
            // Counts are right-aligned and vertically centered within their cell.
            var format = new StringFormat()
                {Alignment = StringAlignment.Far, LineAlignment = StringAlignment.Center};

            var guestGroup = items.GroupBy(t => t.GuestIdentity).OrderBy(t => t.Key);
            foreach (var item in guestGroup)
            {
                if (PrintGuestIdentity && !isAnyTakeAway)
                {
                    DrawGuestIdentity(g, item.Key, yPos, paperWidth);
                    yPos += titleHeight;
                }

                foreach (var gItem in item)
                {
                    yPos = DrawItem(g, gItem, format, maxWidth, yPos, countWidth, titleHeight, comboTitleHeight, cellPadding);
                }

                if (PrintGuestIdentity && !isAnyTakeAway)
                {
                    yPos += titleHeight;
                }
            }

            return yPos;
        }

        /// <summary>
        /// Centers the guest label across the paper width at the given y; the caller advances y
        /// afterwards.
        /// </summary>
        private void DrawGuestIdentity(Graphics g, int guestIdentity, float yPos, float paperWidth)
        {
            var guestIdentityText = $"Гость: {guestIdentity}";
            var guestIdentityTextSize = g.MeasureString(guestIdentityText, _printProductFont);
            var xPos = (paperWidth - guestIdentityTextSize.Width) / 2;
            g.DrawString(guestIdentityText, _printProductFont, _brush, xPos, yPos);
        }

        /// <summary>
        /// Draws a product's wrapped title, with its count on the last line only. Then it draws any
        /// combo children in the smaller font with a "--" prefix, each with its own count on its
        /// last line. Returns the y below everything drawn.
        /// </summary>
        private float DrawItem(
            Graphics g, TitleCountModel item, StringFormat format, float maxPositionTitleWidth, float yPos, float colCountWidth,
            float titleHeight, float comboTitleHeight, float cellPadding)
        {
            var itemLines = GetWrappedLines(item.Title, maxPositionTitleWidth, _printProductFont, g);
            var rowY = yPos;
            var linesLength = itemLines.Length;
            // linesLength counts down, so it equals 1 only on the last wrapped line; a three-line
            // title prints its count beside the third line.
            foreach (var itemLine in itemLines)
            {
                DrawPosition(g, itemLine, item.CountOrTotalToPrint, format,
                    _printProductFont,
                    maxPositionTitleWidth, titleHeight, rowY, colCountWidth, cellPadding, linesLength == 1);
                rowY += titleHeight;
                linesLength--;
            }

            yPos = rowY;

            if (item.IsCombo && item.ComboItems != null && item.ComboItems.Any() && PrintComboItems)
            {
                foreach (var comboItem in item.ComboItems)
                {
                    var comboLines = GetWrappedLines("--" + comboItem.Title, maxPositionTitleWidth, _printComboProductFont, g);
                    var comboLinesLength = comboLines.Length;
                    foreach (var comboLine in comboLines)
                    {
                        DrawPosition(g, comboLine, comboItem.CountOrTotalToPrint, format,
                            _printComboProductFont,
                            maxPositionTitleWidth, comboTitleHeight, yPos, colCountWidth, cellPadding, comboLinesLength == 1);
                        yPos += comboTitleHeight;
                        comboLinesLength--;
                    }
                }
            }

            return yPos;
        }

        private void DrawPosition(Graphics g, string title, string count,  StringFormat format, 
            Font font, float maxWidth, float titleHeight, float rowY, 
            float countWidth, float cellPadding, bool printCount = true)
        {
            // The title cell spans from the left edge to maxWidth, and the count cell starts two
            // paddings to its right so the columns do not touch.
            var titleCell = new RectangleF(0, rowY, maxWidth, titleHeight);
            g.DrawString(title, font, Brushes.Black, titleCell);

            if (printCount)
            {
                var countCell = new RectangleF(maxWidth + (2 * cellPadding), rowY, countWidth, titleHeight);
                g.DrawString(count, font, Brushes.Black, countCell, format);
            }
        }
        

        /// <summary>
        /// Greedy word wrap on single spaces: words are added while the measured line, including a
        /// trailing space, fits within maxWidth. A word wider than maxWidth is kept whole on its
        /// own line. An empty title yields one empty line, so its count is still printed.
        /// </summary>
        private string[] GetWrappedLines(string text, float maxWidth, Font font, Graphics g)
        {
            var lines = new List<string>();
            var currentLine = new StringBuilder();

            foreach (var word in text.Split(' '))
            {
                var testLine = currentLine + word + " ";
                var testWidth = g.MeasureString(testLine, font).Width;

                if (testWidth > maxWidth)
                {
                    lines.Add(currentLine.ToString().TrimEnd());
                    currentLine.Clear().Append(word + " ");
                }
                else
                {
                    currentLine.Append(word + " ");
                }
            }

            // Flushes the last partial line, which the loop never adds.
            if (currentLine.Length > 0)
            {
                lines.Add(currentLine.ToString().TrimEnd());
            }

            return lines.ToArray();
        }
    }
}
