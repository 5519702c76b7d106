/*
 * Prints kitchen tickets through System.Drawing printing. The constructor builds fonts and two
 * flags from a cached printer setting, or from defaults when none is cached. Print groups the
 * ticket items by IpAddress, which becomes the printer name. It can also split each group by the
 * sign of the quantity, and hands each subset to PrintInner. PrintInner prints a PrintDocument
 * whose page handler Draw stacks header lines, a wrapped item table from DrawTable, and the
 * comment. Draw carries a running y position: DrawTable returns the y just below its last row, and
 * Draw continues drawing from there.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Linq;
using TelviDor.Domain.Entities;
using TelviDor.WebApi.Models;
using Microsoft.Extensions.Caching.Memory;
using Microsoft.Extensions.Logging;

namespace TelviDor.WebApi.Services
{
   
    public class KitchenPrintService : IKitchenPrintService
    {
        /// <summary>
        /// Controls whether Draw prints HallTitle; it comes from the cached settings and is false
        /// when they are absent.
        /// </summary>
        public bool PrintHallTitle { get; set; }

        /// <summary>
        /// When true, Print prints positive and non-positive quantities on separate tickets, and
        /// Draw adds a canceled title to tickets that contain negatives.
        /// </summary>
        public bool SplitCanceledCheque { get; set; }
        
        public const int ProductTitleHeigth = 26;
        private Font _printFont;
        private Font _canceledTitleFont;
        private Font _orderTypeFont;
        private readonly Font _printProductFont;
        private Brush _brush;
        private Font _orderNumberFont;
        private readonly ILogger<KitchenPrintService> _logger;

        /// <summary>
        /// Settings are read once here, so later cache changes do not affect this instance's fonts.
        /// The font type numbers are cast directly to FontStyle flags.
        /// </summary>
        public KitchenPrintService(ILogger<KitchenPrintService> logger, IMemoryCache memoryCache)
        {
            var productFonstStyle = FontStyle.Bold;
            var orderNumberFontStyle = FontStyle.Bold;
            var orderTypeFontStyle = FontStyle.Bold;
            var othersFontStyle = FontStyle.Regular;
            int productFontSie = 16;
            int orderNumberFontSie = 16;
            int orderTypeFontSize = 16;
            int othersFontSize = 12;
            
            
            // Without cached settings the defaults are bold 16pt for product, order number and
            // order type, and regular 12pt for everything else.
            if (memoryCache.TryGetValue<PrinterKitchenSetting>("PrinterKitchenSetting", out var cachedPrinterSettings))
            {
                productFonstStyle = (FontStyle)cachedPrinterSettings.ProductFontType;
                productFontSie = cachedPrinterSettings.ProductFontSize; 
                
                orderNumberFontStyle = (FontStyle)cachedPrinterSettings.OrderNumberFontType;
                orderNumberFontSie = cachedPrinterSettings.OrderNumberFontSize;
                
                orderTypeFontSize = cachedPrinterSettings.OrderTypeFontSize;
                orderTypeFontStyle = (FontStyle)cachedPrinterSettings.OrderTypeFontType;
                
                othersFontStyle = (FontStyle)cachedPrinterSettings.OthersFontType;
                othersFontSize = cachedPrinterSettings.OthersFontSize;
                PrintHallTitle = cachedPrinterSettings.PrintHallTitle;
                SplitCanceledCheque = cachedPrinterSettings.SplitCanceledCheque;
            }
            
            _logger = logger;

            _printFont = new Font("Arial", othersFontSize, othersFontStyle);
            _orderTypeFont = new Font("Arial",orderTypeFontSize, orderTypeFontStyle);
            _printProductFont = new Font("Arial", productFontSie, productFonstStyle);
            _orderNumberFont = new Font("Arial", orderNumberFontSie, orderNumberFontStyle);
            // Uses the size of the other text but is always bold.
            _canceledTitleFont = new Font("Arial", othersFontSize, FontStyle.Bold);
            _brush = Brushes.Black;
        }

        public void Print(KitchenPrintModel model)
        {
            // One printout is made per distinct IpAddress; the group key is used as PrinterName.
            var groups = model.Models.GroupBy(x => x.IpAddress);

            foreach (var group in groups)
            {
                var models = group.ToList();
                
                // Header fields are copied from the incoming model, so every printer's ticket has
                // the same header.
                var newModel = new KitchenPrintModel
                {
                    WorkerMadeOperationName = model.WorkerMadeOperationName,
                    Models = models,
                    Created = model.Created,
                    OrderNumber = model.OrderNumber,
                    OrderType = model.OrderType,
                    PrinterName = group.Key,
                    Comment = model.Comment,
                    WorkerCreatedOrderName = model.WorkerCreatedOrderName,
                    HallTitle = model.HallTitle
                };

                if (SplitCanceledCheque)
                {
                    // The key is true for CountOrTotal > 0 and false for zero or negative. For
                    // example, items with counts 2, -1 and 3 print as two tickets, [2, 3] and
                    // [-1].
                    var canceledSplitGroups = models.GroupBy(x => x.CountOrTotal > 0);

                    foreach (var canceledSplitGroup in canceledSplitGroups)
                    {
                        // The same model object is reused. Print runs the page handler before
                        // returning, so each printout draws the subset assigned just before it.
                        newModel.Models = canceledSplitGroup.ToList();
                    
                        PrintInner(newModel);
                    }
                    // Skips the unsplit print below, so a group is not printed twice.
                    continue;
                }
                
                PrintInner(newModel);
            }
           
        }
        
        
        /// <summary>
        /// Printer errors are logged and not rethrown, so a failing printer does not stop the other
        /// groups in Print. The handler leaves HasMorePages unset, so each ticket is a single page.
        /// </summary>
        public void PrintInner(KitchenPrintModel kitchenPrintModel)
        {
            using var pr = new PrintDocument();
            pr.PrinterSettings.PrinterName = kitchenPrintModel.PrinterName;
            pr.PrintPage += (sender, e) => { Draw(kitchenPrintModel, e); };
            try
            {
                pr.Print();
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
        
        
        private void Draw(KitchenPrintModel model, PrintPageEventArgs e)
        {
            try
            {
                // A single negative count marks the whole ticket as canceled. This adds the
                // creator line, and the canceled title when SplitCanceledCheque is set.
                var isCanceled = model.Models.Any(x => x.CountOrTotal < 0);
                
                int itemCount = 0;
                // buffY is the running vertical position; each drawn line advances it by its
                // measured height, starting at y = 5.
                float x = 10, y = 5;
                int pagew = e.PageBounds.Width;
                
                float buffY = y + itemCount * _printFont.GetHeight(e.Graphics);
                SizeF orderTypeMeasure = e.Graphics.MeasureString(model.OrderType, _orderTypeFont);
                // Centers the order type. For example, a page 300 wide and text 100 wide gives 150
                // - 50 = 100.
                var orderTypeX = pagew / 2 - orderTypeMeasure.Width / 2;
                e.Graphics.DrawString(model.OrderType, _orderTypeFont, _brush, orderTypeX, buffY, new StringFormat());
                itemCount++;
                SizeF measure = e.Graphics.MeasureString(model.OrderType, _orderTypeFont);
                buffY += measure.Height;
                    
                if (PrintHallTitle && !string.IsNullOrWhiteSpace(model.HallTitle))
                {
                    e.Graphics.DrawString(model.HallTitle, _orderNumberFont, _brush, x, buffY, new StringFormat());
                    itemCount++;
                    measure = e.Graphics.MeasureString(model.OrderType, _orderNumberFont);
                    buffY += measure.Height;
                }
                
                var orderNumberStr = $"N# {model.OrderNumber}";
                e.Graphics.DrawString(orderNumberStr, _orderNumberFont, _brush, x, buffY, new StringFormat());
                itemCount++;
                measure = e.Graphics.MeasureString(model.OrderType, _orderNumberFont);
                buffY += measure.Height;

                var performed = $"Выполнена:" + model.WorkerMadeOperationName;
                e.Graphics.DrawString(performed, _printFont, _brush, x, buffY, new StringFormat());
                itemCount++;
                measure = e.Graphics.MeasureString(performed, _printFont);
                buffY += measure.Height;


                if (isCanceled)
                {
                    var ordeCreated = $"Заказ создан:" + model.WorkerCreatedOrderName;
                    e.Graphics.DrawString(ordeCreated, _printFont, _brush, x, buffY, new StringFormat());
                    itemCount++;
                    measure = e.Graphics.MeasureString(ordeCreated, _printFont);
                    buffY += measure.Height;
                }


                // Day.month.year, then 24-hour hours:minutes.
                var date = model.Created.ToString("dd.MM.yyyy | HH:mm");
                e.Graphics.DrawString(date, _printFont, _brush, x, buffY, new StringFormat());
                
                itemCount++;
                measure = e.Graphics.MeasureString(date, _printFont);
                buffY += measure.Height;


                if (SplitCanceledCheque && isCanceled)
                {
                    var title = "ОТМЕНЕНО";
                    e.Graphics.DrawString(title, _canceledTitleFont, _brush, x, buffY, new StringFormat());
                    itemCount++;
                    measure = e.Graphics.MeasureString(title, _canceledTitleFont);
                    buffY += measure.Height;
                }
                

                
                // Full-width rules above and below the item table.
                e.Graphics.DrawLine(new Pen(_brush), 0, buffY, pagew, buffY);

                // DrawTable returns the y just below its last row, so the rule and comment follow
                // the table.
                buffY = DrawTable(model.Models, e.Graphics, buffY);

                e.Graphics.DrawLine(new Pen(_brush), 0, buffY , pagew, buffY);

                itemCount++;

                if (!string.IsNullOrWhiteSpace(model.Comment))
                {
                    // The comment is drawn in a box one page wide and 100 high in the product
                    // font; text beyond the box is clipped.
                    var rect = new RectangleF(x, buffY, pagew, 100);
                    e.Graphics.DrawString(model.Comment, _printProductFont, _brush, rect);
                }
            }
            catch (Exception exception)
            {
                _logger.LogError($"Error while printing {exception}");
            }
        }

        /// <summary>
        /// Lays out items in two columns: names wrapped to the width left of the count column, and
        /// counts right-aligned. Row i starts at (i + 1 + t) * nameHeight + yPos, where t counts
        /// the extra wrapped lines so far; the +1 leaves one empty line below the top rule. For
        /// example, with nameHeight 25 and yPos 100, if the first item wraps to 2 lines its row
        /// starts at 125 and t becomes 1. The second row then starts at 175, and the method returns
        /// (2 + 1 + 1) * 25 + 100 = 200.
        /// </summary>
        private float DrawTable(IEnumerable<TitleCountModel> items, Graphics g, float yPos)
        {
            float padding = 5, nameHeight, maxCountWidth, maxNameWidth, xPos, bandYPos;
            // Starts from the first item's count and switches to the count whose text is longest;
            // on a tie the earlier item is kept.
            var maxTitle = items.FirstOrDefault().CountOrTotal;
            var maxTotalLength = 0;

            foreach (var item in items)
            {
                if (item.CountOrTotal.ToString().Length > maxTotalLength)
                {
                    maxTotalLength = item.CountOrTotal.ToString().Length;
                    maxTitle = item.CountOrTotal;
                }
            }


            SizeF size = g.MeasureString(maxTitle.ToString(), _printProductFont);
            maxCountWidth = size.Width;
            // The name column gets whatever remains of 270 units after the widest count.
            maxNameWidth = (270 - maxCountWidth);
            xPos = 0;
            bandYPos = yPos;
            var drawFormat = new StringFormat();
            drawFormat.Alignment = StringAlignment.Far;
            drawFormat.LineAlignment = StringAlignment.Center;

            // One line height, measured from a sample string, is used for every row and wrapped
            // line.
            nameHeight = g.MeasureString("Sample", _printProductFont, (int) maxNameWidth).Height;

            var t = 0;
            float resultY = 0;

            for (int i = 0; i < items.Count(); i++)
            {
                var productModel = items.ElementAt(i);
                var productLines = GetWrappedLines(productModel.Title, maxNameWidth, _printProductFont, g);
             
                resultY = (i + 1 + t ) *  nameHeight + yPos;

                // The count box sits right of the name column with a 10-unit gap and lines up only
                // with the first line of its row.
                RectangleF numberRect = new RectangleF(maxNameWidth + 2 * padding, resultY,
                    maxCountWidth, nameHeight);

                for (int j = 0; j < productLines.Length; j++)
                {
                    var buffRect = new RectangleF(xPos, resultY + j * nameHeight, maxNameWidth, nameHeight);
                    g.DrawString(productLines[j], _printProductFont, Brushes.Black, buffRect);
                }

                t += (productLines.Length - 1);

                // Far alignment right-aligns the number in its box and centers it vertically.
                drawFormat.Alignment = StringAlignment.Far;
                drawFormat.LineAlignment = StringAlignment.Center;
                g.DrawString($"{productModel.CountOrTotal}", _printProductFont, Brushes.Black, numberRect, drawFormat);
            }

            return ((items.Count() + 1 + t) *  nameHeight + yPos);
        }

        /// <summary>
        /// Greedy word wrap on single spaces. Each word is added with a trailing space, and when
        /// adding the next word would exceed maxWidth the current line is emitted and the word
        /// starts a new one. A single word wider than maxWidth still sits alone on a line and is
        /// clipped when drawn.
        /// </summary>
        private string[] GetWrappedLines(string text, float maxWidth, Font font, Graphics g)
        {
            List<string> lines = new List<string>();

            var buffString = "";
            foreach (var word in text.Split(' '))
            {
                if (g.MeasureString(buffString + word + " ", font).Width > maxWidth)
                {
                    lines.Add(buffString);
                    buffString = word + " ";
                }
                else
                {
                    buffString += word + " ";
                }
            }

            // Adds the last partial line.
            if (buffString.Length > 0)
            {
                lines.Add(buffString);
            }

            return lines.ToArray();
        }
    }
}
