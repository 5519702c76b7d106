/*
 * Draws eight square drag handles around an element placed on a canvas and turns their drags into
 * new position and size values written to a CustomElement. The element's layout is never set
 * directly. The constructor builds the handles on an overlay canvas, which is the adorner's single
 * visual child, finds the nearest enclosing items-host canvas and listens for its size changes.
 * Each drag runs Thumb_DragDelta, which computes new bounds for that handle, applies a 40-unit
 * minimum and the canvas limits, writes X, Y, Width and Height, then queues a render-priority
 * refresh of the handle positions. ArrangeOverride also re-places the handles on every arrange
 * pass.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Evnovik.HallScheme
{
public class ResizeAdorner : Adorner
{
    /// <summary>
    /// Holds only the overlay canvas; VisualChildrenCount and GetVisualChild expose it so WPF
    /// renders and hit-tests the handles.
    /// </summary>
    private VisualCollection _visuals;
    private Canvas _overlayCanvas;
    private FrameworkElement _adornedElement;
    private readonly CustomElement _vm;
    /// <summary>
    /// A handle's index decides its behaviour: the switch in Thumb_DragDelta and
    /// UpdateThumbPositions both read index 0 as top-left, then go clockwise to 7 as middle-left.
    /// </summary>
    private readonly Thumb[] _thumbs = new Thumb[8];
    private readonly Cursor[] _cursors = new Cursor[] {
        Cursors.SizeNWSE, Cursors.SizeNS, Cursors.SizeNESW, Cursors.SizeWE,
        Cursors.SizeWE,   Cursors.SizeNESW,Cursors.SizeNS, Cursors.SizeNWSE
    };

    public Thumb[] Thumbs => _thumbs;
    /// <summary>
    /// Stays null when no items-host canvas is above the element; drags are then kept only from
    /// going below zero on either axis.
    /// </summary>
    private Canvas _parentCanvas;

    public ResizeAdorner(UIElement adornedElement, CustomElement customElement) : base(adornedElement)
    {
        _vm = customElement;
        _adornedElement = (FrameworkElement)adornedElement;
        _overlayCanvas = new Canvas { IsHitTestVisible = true };
        _visuals = new VisualCollection(this) { _overlayCanvas };

        // Thumb-larni yaratish
        for (int i = 0; i < 8; i++)
        {
            // The 12x12 size is why UpdateThumbPositions subtracts 6: each handle is centred on
            // its corner or edge midpoint.
            var thumb = new Thumb
            {
                Width = 12,
                Height = 12,
                Background = Brushes.White,
                BorderBrush = Brushes.Black,
                BorderThickness = new Thickness(2),
                Cursor = _cursors[i],
                Template = CreateThumbTemplate()
            };

            thumb.DragDelta += Thumb_DragDelta;
            // The loop-local thumb is a fresh variable per iteration, so each lambda recolours its
            // own handle while it is dragged.
            thumb.DragStarted += (s, e) => thumb.Background = Brushes.OrangeRed;
            thumb.DragCompleted += (s, e) => thumb.Background = Brushes.White;

            _thumbs[i] = thumb;
            _overlayCanvas.Children.Add(thumb);
        }

        // Parent Canvas topish (tashqi o‘lchamni baholash uchun)
        _parentCanvas = FindParentCanvas(adornedElement);
        if (_parentCanvas != null)
            _parentCanvas.SizeChanged += ParentCanvas_SizeChanged;

        // Before the first layout RenderSize is zero, so all handles start at (-6,-6) until
        // ArrangeOverride places them again.
        UpdateThumbPositions();
    }

    // 1) Parent Canvas o‘lchami o‘zgarganda chaqiriladi
    private void ParentCanvas_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        // Deferred to Render priority so the canvas's new size is laid out before the handles move
        // and the adorner layer is asked to re-arrange.
        Dispatcher.BeginInvoke(new Action(() =>
        {
            UpdateThumbPositions();
            AdornerLayer.GetAdornerLayer(_adornedElement)?.Update(_adornedElement);
        }), System.Windows.Threading.DispatcherPriority.Render);
    }

    // 2) “Aylantirish” tugmasi bosilganda chaqiriladi
    private void RotateButton_Click(object sender, RoutedEventArgs e)
    {
        if (_vm is null) return;
        // Wraps at a full turn, for example 350 + 15 = 365, stored as 5.
        _vm.Rotation = (_vm.Rotation + 15) % 360;
    }

    // 3) Adorned elementning visual tarixini bo‘ylab chiqib, parent Canvas’ni topadi
    private Canvas FindParentCanvas(DependencyObject child)
    {
        while (child != null)
        {
            // Only a canvas that serves as an ItemsControl's panel counts; plain canvases on the
            // way up are skipped, and the search ends at the first match.
            if (child is Canvas cnv && cnv.IsItemsHost)
                return cnv;
            child = VisualTreeHelper.GetParent(child);
        }
        return null;
    }

    // 4) Thumb uchun yagona shablon (oddiy Border)
    private ControlTemplate CreateThumbTemplate()
    {
        // The Border takes the thumb's Background, BorderBrush and BorderThickness by template
        // binding, so the colour changes in the drag handlers show at once.
        var template = new ControlTemplate(typeof(Thumb));
        var border = new FrameworkElementFactory(typeof(Border));
        border.SetValue(Border.BackgroundProperty, new TemplateBindingExtension(Thumb.BackgroundProperty));
        border.SetValue(Border.BorderBrushProperty, new TemplateBindingExtension(Thumb.BorderBrushProperty));
        border.SetValue(Border.BorderThicknessProperty, new TemplateBindingExtension(Thumb.BorderThicknessProperty));
        border.SetValue(Border.CornerRadiusProperty, new CornerRadius(3));
        template.VisualTree = border;
        return template;
    }

    //-------------------------------------------------
    // ASOSIY: Resizing (Thumb) mantiqi
    //-------------------------------------------------
    private void Thumb_DragDelta(object sender, DragDeltaEventArgs e)
    {
        // Agar _vm yoki CustomElement bilan bog‘lanish bo‘lmasa, hech nima qilmaymiz
        if (_vm == null && !(_adornedElement.DataContext is CustomElement))
            return;
        // The constructor's element wins; DataContext is used only when it is null, and the guard
        // above makes that cast succeed.
        var vm = _vm ?? (CustomElement)_adornedElement.DataContext;

        // Qaysi Thumb bosilgan bo‘lsa, uning indeksini topamiz
        var thumb = (Thumb)sender;
        // Handlers are attached only to thumbs in this array, so index is 0 to 7.
        int index = Array.IndexOf(_thumbs, thumb);

        // Mavjud X, Y (Canvas-Left, Canvas-Top) koordinatalari:
        double currentLeft = Canvas.GetLeft(_adornedElement);
        double currentTop = Canvas.GetTop(_adornedElement);
        // Canvas.Left and Canvas.Top read as NaN when never set, so they are taken as 0.
        if (double.IsNaN(currentLeft)) currentLeft = 0;
        if (double.IsNaN(currentTop)) currentTop = 0;

        // Mavjud Width va Height (ActualWidth va ActualHeight)
        double currentWidth = _adornedElement.ActualWidth;
        // The laid-out size is the starting point, not the model's Width and Height.
        double currentHeight = _adornedElement.ActualHeight;

        // Qayta hisoblamoqchi bo‘lgan qiymatlarni o‘zgaruvchi sifatida tayyorlaymiz
        double minSize = 40;
        double newX = currentLeft;
        double newY = currentTop;
        double newWidth = currentWidth;
        double newHeight = currentHeight;

        // A handle on the left or top edge moves the origin and shrinks the size by the same
        // amount, so the opposite edge stays put. Example: at (20,30) sized 100x80, dragging
        // top-left by (+10,+5) gives (30,35) sized 90x75.
        switch (index)
        {
            case 0: // Top-Left
                newX += e.HorizontalChange;
                newY += e.VerticalChange;
                newWidth -= e.HorizontalChange;
                newHeight -= e.VerticalChange;
                break;
            case 1: // Top-Center
                newY += e.VerticalChange;
                newHeight -= e.VerticalChange;
                break;
            case 2: // Top-Right
                newY += e.VerticalChange;
                newWidth += e.HorizontalChange;
                newHeight -= e.VerticalChange;
                break;
            case 3: // Middle-Right
                newWidth += e.HorizontalChange;
                break;
            case 4: // Bottom-Right
                newWidth += e.HorizontalChange;
                newHeight += e.VerticalChange;
                break;
            case 5: // Bottom-Center
                newHeight += e.VerticalChange;
                break;
            case 6: // Bottom-Left
                newX += e.HorizontalChange;
                newHeight += e.VerticalChange;
                newWidth -= e.HorizontalChange;
                break;
            case 7: // Middle-Left
                newX += e.HorizontalChange;
                newWidth -= e.HorizontalChange;
                break;
        }

        // (a) MinWidth/MinHeight ni qo‘llaymiz
        if (newWidth < minSize)
        {
            // The left handles move X back by the shortfall so the right edge stays fixed.
            // Example: X 20, width 100, dragged +70 gives X 90, width 30; diff 10 makes width 40
            // and X 80, so the right edge is still 120.
            double diff = minSize - newWidth;
            newWidth = minSize;
            // Agar chap tarafdan “siqishga” urinayotgan bo‘lsak, X ni ham siljitamiz:
            if (index == 0 || index == 6 || index == 7) newX -= diff;
        }
        if (newHeight < minSize)
        {
            double diffH = minSize - newHeight;
            newHeight = minSize;
            // Agar yuqori tarafdan “siqishga” urinayotgan bo‘lsak, Y ni ham siljitamiz:
            if (index == 0 || index == 1 || index == 2) newY -= diffH;
        }

        // (b) Agar parentCanvas aniqlangan bo‘lsa, ichki Canvasdan tashqariga ketmaslik uchun:
        if (_parentCanvas != null && _parentCanvas.ActualWidth > 0 && _parentCanvas.ActualHeight > 0)
        {
            // 1) Chap chetdan tashqariga chiqsa:
            if (newX < 0)
            {
                // Pulling the origin back to 0 takes the overflow out of the width, so the right
                // edge holds. Example: X -15, width 115 becomes X 0, width 100; the width never
                // drops below minSize.
                double diffX = -newX;
                newX = 0;
                newWidth = Math.Max(minSize, newWidth - diffX);
            }
            // 2) Yuqori chetdan tashqariga chiqsa:
            if (newY < 0)
            {
                double diffY = -newY;
                newY = 0;
                newHeight = Math.Max(minSize, newHeight - diffY);
            }
            // 3) O‘ng chetdan tashqariga chiqsa:
            if (newX + newWidth > _parentCanvas.ActualWidth)
            {
                // Overflow past the right or bottom edge only trims the size and leaves the origin
                // alone; if fewer than 40 units remain, the minimum wins.
                newWidth = Math.Max(minSize, _parentCanvas.ActualWidth - newX);
            }
            // 4) Pastki chetdan tashqariga chiqsa:
            if (newY + newHeight > _parentCanvas.ActualHeight)
            {
                newHeight = Math.Max(minSize, _parentCanvas.ActualHeight - newY);
            }
        }
        else
        {
            // Agar parentCanvas aniqlanmagan bo‘lsa, faqat x<0 yoki y<0 holati tekshiriladi:
            if (newX < 0)
            {
                double diffX = -newX;
                newX = 0;
                newWidth = Math.Max(minSize, newWidth - diffX);
            }
            if (newY < 0)
            {
                double diffY = -newY;
                newY = 0;
                newHeight = Math.Max(minSize, newHeight - diffY);
            }
        }

        // (c) **Endi ma’lumotlarni ViewModel ga yozamiz**:
        // Canvas.SetLeft(...) ni emas, balki ViewModel propertisini o‘zgartiramiz:
        vm.X = newX;
        vm.Y = newY;
        vm.Width = newWidth;
        vm.Height = newHeight;

        // Render navbatida adorner qatlamini yangilab, UpdateThumbPositions() ni chaqiramiz:
        Dispatcher.BeginInvoke(new Action(() =>
        {
            // Runs at Render priority so the adorner layer and handles refresh after the model
            // changes have reached layout.
            AdornerLayer.GetAdornerLayer(_adornedElement)?.Update(_adornedElement);
            UpdateThumbPositions();
        }), System.Windows.Threading.DispatcherPriority.Render);

        // Marking the event handled stops DragDelta from routing further up the tree.
        e.Handled = true;
    }

    //-------------------------------------------------
    // Thumb-larni adorn qilingan element chetlariga joylash
    //-------------------------------------------------
    private void UpdateThumbPositions()
    {
        // The overlay shares the adorned element's origin, so 0 to w and 0 to h span the element's
        // rendered bounds.
        double w = _adornedElement.RenderSize.Width;
        double h = _adornedElement.RenderSize.Height;

        // Thumb’lar adornment-Canvas ustida mos pozitsiyaga o‘tkaziladi:
        Canvas.SetLeft(_thumbs[0], -6); Canvas.SetTop(_thumbs[0], -6);
        Canvas.SetLeft(_thumbs[1], w / 2 - 6); Canvas.SetTop(_thumbs[1], -6);
        Canvas.SetLeft(_thumbs[2], w - 6); Canvas.SetTop(_thumbs[2], -6);
        Canvas.SetLeft(_thumbs[3], w - 6); Canvas.SetTop(_thumbs[3], h / 2 - 6);
        Canvas.SetLeft(_thumbs[4], w - 6); Canvas.SetTop(_thumbs[4], h - 6);
        Canvas.SetLeft(_thumbs[5], w / 2 - 6); Canvas.SetTop(_thumbs[5], h - 6);
        Canvas.SetLeft(_thumbs[6], -6); Canvas.SetTop(_thumbs[6], h - 6);
        Canvas.SetLeft(_thumbs[7], -6); Canvas.SetTop(_thumbs[7], h / 2 - 6);
    }

    /// <summary>
    /// Detaches only the DragDelta handlers; the colour lambdas and the parent canvas SizeChanged
    /// handler stay attached.
    /// </summary>
    public void UnsubscribeThumbDelta()
    {
        foreach (var thumb in Thumbs)
        {
            thumb.DragDelta -= Thumb_DragDelta;
        }
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        // The overlay is sized to the element rather than finalSize; handles at -6 still show
        // because a Canvas does not clip its children by default.
        _overlayCanvas.Arrange(new Rect(0, 0, _adornedElement.RenderSize.Width, _adornedElement.RenderSize.Height));
        UpdateThumbPositions();
        return finalSize;
    }

    /// <summary>
    /// The collection holds only the overlay canvas, so this is 1.
    /// </summary>
    protected override int VisualChildrenCount => _visuals.Count;

    protected override Visual GetVisualChild(int index)
    {
        return _visuals[index];
    }
}
}
