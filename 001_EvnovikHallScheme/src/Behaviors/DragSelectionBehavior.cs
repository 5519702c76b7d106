/*
 * Attaches mouse-driven editing to a Canvas that shows a bound collection of CustomElement items:
 * clicking selects (Ctrl toggles), dragging moves every selected item with grid snapping,
 * Ctrl+wheel zooms through a ScaleTransform, a triple click resets the zoom, a double click runs a
 * bound command, and a right click opens a per-element context menu. Every selection change
 * rebuilds one ResizeAdorner per selected item, and all their thumbs feed a single shared
 * DragDelta handler that resizes the selection's bounding box. Drag state lives in
 * _originalPositions and _isDragging from mouse down until mouse up, while
 * _currentSelectedForResize holds the list the resize handler works on.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Threading;
using Microsoft.Xaml.Behaviors;

namespace Evnovik.HallScheme.Behaviors
{
    /// <summary>
    /// The behavior expects the canvas to hold an ItemsControl whose containers are
    /// ContentPresenters with a CustomElement as DataContext, because hit testing and adorner
    /// placement both look for that shape.
    /// </summary>
    public class DragSelectionBehavior : Behavior<Canvas>
    {
        private AdornerLayer _adornerLayer;        
        private GroupResizeAdorner _groupAdorner;
        /// <summary>
        /// This field is static, so every instance of the behavior shares whichever selection list
        /// was assigned last by UpdateSelectionVisual.
        /// </summary>
        private static List<CustomElement> _currentSelectedForResize;
        private DragDeltaEventHandler _sharedDragDeltaHandler;
        private Point _dragStartPosition;
        /// <summary>
        /// Start positions taken at mouse down, so each move places items at start plus total
        /// pointer offset and snapping never accumulates error between moves.
        /// </summary>
        private Dictionary<CustomElement, Point> _originalPositions;
        private Point _startPoint;
        private bool _isDragging;
        private ScaleTransform _scaleTransform;
        /// <summary>
        /// One adorner per selected element; it is emptied and refilled each time the selection
        /// visual is rebuilt.
        /// </summary>
        private readonly Dictionary<CustomElement, ResizeAdorner> _singleAdorners =
            new Dictionary<CustomElement, ResizeAdorner>();
        //сетка изменения размера
        public double GridSize { get; set; } = 15;


        public ObservableCollection<CustomElement> Elements
        {
            get => (ObservableCollection<CustomElement>)GetValue(ElementsProperty);
            set => SetValue(ElementsProperty, value);
        }
        /// <summary>
        /// The callback runs only when the collection object itself is replaced, not when items are
        /// added or removed or change IsSelected.
        /// </summary>
        public static readonly DependencyProperty ElementsProperty =
        DependencyProperty.Register(nameof(Elements), typeof(ObservableCollection<CustomElement>),
        typeof(DragSelectionBehavior), new PropertyMetadata(null, OnElementsChanged));

        public ICommand ElementDoubleClicked
        {
            get => (ICommand)GetValue(ElementDoubleClickedProperty);
            set => SetValue(ElementDoubleClickedProperty, value);
        }
        public static readonly DependencyProperty ElementDoubleClickedProperty =
            DependencyProperty.Register(nameof(ElementDoubleClicked), typeof(ICommand),
                typeof(DragSelectionBehavior), new PropertyMetadata(null));

        public ICommand DeleteElementCommand
        {
            get => (ICommand)GetValue(DeleteElementCommandProperty);
            set => SetValue(DeleteElementCommandProperty, value);
        }
        public static readonly DependencyProperty DeleteElementCommandProperty =
            DependencyProperty.Register(
                nameof(DeleteElementCommand), typeof(ICommand),
                typeof(DragSelectionBehavior), new PropertyMetadata(null));


        // Перехватываем изменения свойства Elements
        private static void OnElementsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // Rebuilds adorners so items already marked IsSelected in a newly assigned collection
            // show their frames.
            if (d is DragSelectionBehavior behavior)
            {
                // При изменении коллекции обновляем UI
                behavior.UpdateSelectionVisual();
            }
        }


        protected override void OnAttached()
        {           
            base.OnAttached();            
            AssociatedObject.MouseLeftButtonDown += OnMouseDown;
            AssociatedObject.MouseMove += OnMouseMove;
            AssociatedObject.MouseLeftButtonUp += OnMouseUp;
            AssociatedObject.MouseWheel += OnMouseWheel;
            
            // The adorner layer may not exist before the canvas is loaded, so it is fetched again
            // on Loaded as well as right away.
            AssociatedObject.Loaded += (s, e) =>
            {
                _adornerLayer = AdornerLayer.GetAdornerLayer(AssociatedObject);
            };

            if (_adornerLayer == null)
            {
                _adornerLayer = AdornerLayer.GetAdornerLayer(AssociatedObject);
            }



            // Перехватываем правый клик
            AssociatedObject.MouseRightButtonDown += (s, e) =>
            {
                // Walks up from the clicked visual; a click on empty canvas gives no CustomElement
                // and no menu opens.
                var element = FindElementUnderMouse(e.OriginalSource as DependencyObject);
                var vm = element?.DataContext as CustomElement;

                if (vm != null)
                {
                    var contextMenu = new ContextMenu();

                    // Добавляем стандартные пункты меню
                    contextMenu.Items.Add(new MenuItem
                    {
                        Header = "На передний план",
                        Command = new RelayCommand(_ => BringToFront(vm))
                    });

                    contextMenu.Items.Add(new MenuItem
                    {
                        Header = "На задний план",
                        Command = new RelayCommand(_ => SendToBack(vm))
                    });

                    // Table elements get only the two z-order items; every other type can also be
                    // deleted or recolored.
                    if (vm.Type != Evnovik.HallScheme.ElementType.Table)
                    {
                        contextMenu.Items.Add(new MenuItem
                        {
                            Header = "Удалить элемент",
                            Command = new RelayCommand(_ => DeleteElement(vm))
                        });
                        contextMenu.Items.Add(new MenuItem
                        {
                            Header = "Изменить цвет...",
                            Command = new RelayCommand(_ => ChangeElementColor(vm))
                        });
                    }

                    // The menu is built fresh on each right click and opened directly, with no
                    // ContextMenu property set on the canvas.
                    contextMenu.IsOpen = true;
                    e.Handled = true;
                }
            };

            // As a LayoutTransform the scale changes the canvas's measured size, so a surrounding
            // layout or scroll area sees the zoomed size; it starts at the current zoom of 1.0.
            _scaleTransform = new ScaleTransform(_currentZoom, _currentZoom);
            AssociatedObject.LayoutTransform = _scaleTransform;
        }



        /// <summary>
        /// Zoom limits used by the wheel handler; ResetZoom returns to 1.0.
        /// </summary>
        private const double MinZoom = 0.2;
        private const double MaxZoom = 5.0;
        private double _currentZoom = 1.0;
        private void OnMouseWheel(object sender, MouseWheelEventArgs e)
        {
            // Удерживается Ctrl?
            if (!Keyboard.Modifiers.HasFlag(ModifierKeys.Control))
                return;

            e.Handled = true;

            // Берём позицию курсора ОТНОСИТЕЛЬНО canvas (до трансформации)
            // GetPosition вернёт координаты в локальной системе канваса (в «не-трансформированных» координатах),
            // что как раз и нужно, чтобы не было смещения при масштабировании.
            Point pointerPos = e.GetPosition(AssociatedObject);

            // Определяем шаг (фиксированный шаг). Большой шаг даст «размазанный» масштаб,
            // подклиим к небольшим шагам для более плавной работы.
            double direction = e.Delta > 0 ? 1.1 : 0.9;
            // Each notch multiplies the zoom, so from 1.0 one step up gives 1.1 and one step down
            // gives 0.9.
            double newZoom = _currentZoom * direction;

            // Ограничиваем
            if (newZoom < MinZoom) newZoom = MinZoom;
            // At 5.0 a further step up gives 5.5, which is clamped back to 5.0; the change is then
            // below 0.001 and the method returns without touching the transform.
            if (newZoom > MaxZoom) newZoom = MaxZoom;

            // Если изменения не значительные - ничего не делаем
            if (Math.Abs(newZoom - _currentZoom) < 0.001)
                return;

            // Обновляем трансформ: устанавливаем центр в позиции курсора,
            // затем — ScaleX/ScaleY. Это даёт эффект «zoom at cursor».
            _scaleTransform.CenterX = pointerPos.X;
            // Center and scale are written before _currentZoom is stored, so the next wheel step
            // multiplies the value now shown.
            _scaleTransform.CenterY = pointerPos.Y;
            _scaleTransform.ScaleX = newZoom;
            _scaleTransform.ScaleY = newZoom;

            _currentZoom = newZoom;
        }
        /// <summary>
        /// Uses the Windows Forms color dialog, so the WPF color is converted to and from
        /// System.Drawing.Color with all four channels, alpha included.
        /// </summary>
        private void ChangeElementColor(CustomElement vm)
        {
            if (vm == null) return;

            // Создаем диалог выбора цвета
            using (var colorDialog = new System.Windows.Forms.ColorDialog())
            {
                colorDialog.FullOpen = true; // Открыть полную палитру

                // Устанавливаем текущий цвет
                var currentColor = vm.BackgroundColor;
                colorDialog.Color = System.Drawing.Color.FromArgb(currentColor.A, currentColor.R, currentColor.G, currentColor.B);

                if (colorDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Применяем выбранный цвет
                    var selectedColor = colorDialog.Color;
                    // Only OK writes the color back; cancelling leaves BackgroundColor unchanged.
                    vm.BackgroundColor = Color.FromArgb(
                        selectedColor.A,
                        selectedColor.R,
                        selectedColor.G,
                        selectedColor.B);
                }
            }
        }
        /// <summary>
        /// Deletion is left to the bound command; if none is bound or CanExecute returns false,
        /// nothing happens.
        /// </summary>
        private void DeleteElement(CustomElement element)
        {
            if (DeleteElementCommand?.CanExecute(element) == true)
            {
                DeleteElementCommand.Execute(element);
            }
        }
        private void BringToFront(CustomElement element)
        {
            if (element == null) return;

            // With z-indexes 0, 2 and 5 the element gets 6, above every other element.
            int maxZIndex = Elements.OfType<CustomElement>().Max(x => x.ZIndex);
            element.ZIndex = maxZIndex + 1;
        }
        private void SendToBack(CustomElement element)
        {
            if (element == null) return;

            // With z-indexes 0, 2 and 5 the element gets -1, so z-indexes can go below zero.
            int minZIndex = Elements.OfType<CustomElement>().Min(x => x.ZIndex);
            element.ZIndex = minZIndex - 1;
        }


        /// <summary>
        /// Removes the four named mouse handlers and all adorners from the layer before the canvas
        /// is released.
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.MouseLeftButtonDown -= OnMouseDown;
            AssociatedObject.MouseMove -= OnMouseMove;
            AssociatedObject.MouseLeftButtonUp -= OnMouseUp;
            AssociatedObject.MouseWheel -= OnMouseWheel;
            ClearAllAdorners();
            base.OnDetaching();
        }

        /// <summary>
        /// Handles selection, double and triple clicks, and starts a drag; it marks the event
        /// handled so the click does not bubble further.
        /// </summary>
        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A click on empty canvas or on a visual without a CustomElement DataContext clears
            // the whole selection.
            var element = FindElementUnderMouse(e.OriginalSource as DependencyObject);

            if (element == null)
            {
                ClearSelection();                
                return;
            }

            var vm = element.DataContext as CustomElement;

            if (vm == null)
            {
                ClearSelection();
                return;
            }

            //Сброс зума
            if (e.ClickCount == 3)
            {
                // WPF raises ClickCount 2 before 3, so a triple click first runs the double-click
                // command on the second click and then resets the zoom on the third.
                ResetZoom();
                e.Handled = true; // если хотите запретить стандартные обработчики
                return;
            }

            //Редактирование текста (работоспособнось двойного щелчка блокируется, если есть ResizeAdorner, поэтому обрабатываем клики в DragSelectionBehavior)
            if (e.ClickCount == 2)
            {
                if (ElementDoubleClicked?.CanExecute(vm) == true)
                {
                    ElementDoubleClicked.Execute(vm);
                }
                e.Handled = true;
                return;
            }

            // Ctrl on a selected item deselects it, Ctrl on an unselected item adds it, and a
            // plain click on an unselected item makes it the only selection; a plain click on a
            // selected item keeps the whole group selected so it can be dragged.
            bool isCtrlPressed = Keyboard.Modifiers.HasFlag(ModifierKeys.Control);

            if (vm.IsSelected)
            {
                if (isCtrlPressed)
                {
                    vm.IsSelected = false; // Ctrl + сброс
                }
            }
            else
            {
                if (!isCtrlPressed)
                    ClearSelection(); // сброс всех

                vm.IsSelected = true;
            }

            //для перетаскивания
            _dragStartPosition = e.GetPosition(AssociatedObject);
            // Собираем выделенные элементы
            var selected = Elements.Where(x => x.IsSelected).ToList();
            // If Ctrl just removed the last selected item the list is empty and no drag starts.
            if (selected.Count > 0)
            {
                _dragStartPosition = e.GetPosition(AssociatedObject);
                _originalPositions = selected.ToDictionary(x => x, x => new Point(x.X, x.Y));
                _isDragging = true;
                // Capturing the mouse keeps MouseMove and MouseLeftButtonUp arriving even when the
                // pointer leaves the canvas mid-drag.
                AssociatedObject.CaptureMouse();
            }


            _startPoint = e.GetPosition(AssociatedObject);
            // Rebuilds adorners after the IsSelected changes above, so frames match the new
            // selection.
            UpdateSelectionVisual();
            e.Handled = true;

        }
        /// <summary>
        /// Puts scale and center back to their starting values, independent of how many wheel steps
        /// were taken.
        /// </summary>
        private void ResetZoom()
        {
            _currentZoom = 1.0;
            _scaleTransform.ScaleX = 1.0;
            _scaleTransform.ScaleY = 1.0;
            _scaleTransform.CenterX = 0;
            _scaleTransform.CenterY = 0;
        }
        /// <summary>
        /// Moves every selected item to its start position plus the pointer's total offset since
        /// mouse down, snapped to the grid.
        /// </summary>
        private void OnMouseMove(object sender, MouseEventArgs e)
        {
            // Moves outside a drag, or with no elements, are ignored.
            if (!_isDragging || Elements == null || Elements.Count == 0)
                return;

            Point currentPos = e.GetPosition(AssociatedObject);
            var delta = currentPos - _startPoint;


            // Берём размеры canvas
            double viewWidth = AssociatedObject.ActualWidth;
            double viewHeight = AssociatedObject.ActualHeight;

            // A canvas not yet laid out has zero size, and moves are skipped until it has one.
            if (viewWidth <= 0 || viewHeight <= 0)
                return;

            Vector moveDelta = new Vector(
                currentPos.X - _dragStartPosition.X,
                currentPos.Y - _dragStartPosition.Y
            );


            foreach (var vm in Elements.OfType<CustomElement>().Where(x => x.IsSelected))
            {
                // Start positions are matched by UniqueId rather than by object reference.
                var original = _originalPositions.FirstOrDefault(t => t.Key.UniqueId == vm.UniqueId);
                // With GridSize 15, start X 30 and a pointer offset of 22, X becomes Snap(52), and
                // 52/15 is about 3.47, which rounds to 3, giving 45.
                vm.X = Snap(original.Value.X + moveDelta.X);
                vm.Y = Snap(original.Value.Y + moveDelta.Y);
            }
                        
            _startPoint = currentPos;
        }
        /// <summary>
        /// Rounds a value to the nearest multiple of GridSize; Math.Round rounds halves to even, so
        /// 22.5 with grid 15 gives 1.5, rounding to 2, which is 30, and 37.5 gives 2.5, rounding to
        /// 2, also 30.
        /// </summary>
        private double Snap(double value)
        {
            if (GridSize <= 0) return value;
            return Math.Round(value / GridSize) * GridSize;
        }
        /// <summary>
        /// Ends a drag by dropping the stored start positions and releasing the capture taken at
        /// mouse down.
        /// </summary>
        private void OnMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (_isDragging)
            {
                _isDragging = false;
                _originalPositions = null;
                AssociatedObject.ReleaseMouseCapture();                
            }
        }


        /// <summary>
        /// Deselects every element and then rebuilds adorners, which removes all resize frames.
        /// </summary>
        private void ClearSelection()
        {
            foreach (var item in Elements.OfType<CustomElement>())
                item.IsSelected = false;

            UpdateSelectionVisual();
        }


        /// <summary>
        /// Tears down every adorner and creates a fresh ResizeAdorner for each selected item whose
        /// container can be found, wiring all thumbs to one shared resize handler.
        /// </summary>
        private void UpdateSelectionVisual()
        {
            if (Elements == null)
                return;

            if (_adornerLayer == null && AssociatedObject != null)
                _adornerLayer = AdornerLayer.GetAdornerLayer(AssociatedObject);

            // Old adorners are removed first, so repeated calls never stack frames on the same
            // element.
            ClearAllAdorners();

            var selected = Elements.Where(x => x.IsSelected).ToList();
            if (selected.Count == 0)
                return;






            // Создаём shared handler только один раз, прямо в методе, лениво:
            if (_sharedDragDeltaHandler == null)
            {
                // The handler is created once per behavior and reused; it acts only when exactly
                // one element is selected, so with a group selection dragging a thumb changes
                // nothing.
                _sharedDragDeltaHandler = (sender, e) =>
                {
                    // Не даём ResizeAdorner обрабатывать group-drag: в group-mode — только наш shared логик

                    // ГЛОБАЛЬНО: применяем resize к ВСЕМ выделенным элементам

                    if (_currentSelectedForResize.Count != 1)
                    {
                        return;
                    }

                    if (_currentSelectedForResize == null || _currentSelectedForResize.Count == 0)
                    {
                        return;
                    }

                    var thumb = (Thumb)sender;
                    // The thumb's position in its adorner's Thumbs array picks the handle; an
                    // unknown thumb gives -1 and the event is ignored.
                    int handleIndex = -1;
                    foreach (var a in _singleAdorners.Values)
                    {
                        for (int i = 0; i < a.Thumbs.Length; i++)
                        {
                            if (ReferenceEquals(a.Thumbs[i], thumb)) { handleIndex = i; break; }
                        }
                        if (handleIndex != -1) break;
                    }
                    if (handleIndex == -1) return; // не рамочный тумб - игнорируем

                    // Вычисляем оригинальный глобальный bounding box ТОЛЬКО из выделенных элементов
                    double origMinX = double.PositiveInfinity, origMinY = double.PositiveInfinity;
                    // The bounding box of the selection is computed from the current model values
                    // on every DragDelta event, so each event applies its own change on top of the
                    // last one.
                    double origMaxX = double.NegativeInfinity, origMaxY = double.NegativeInfinity;
                    foreach (var vm in _currentSelectedForResize)
                    {
                        origMinX = Math.Min(origMinX, vm.X);
                        origMinY = Math.Min(origMinY, vm.Y);
                        origMaxX = Math.Max(origMaxX, vm.X + vm.Width);
                        origMaxY = Math.Max(origMaxY, vm.Y + vm.Height);
                    }
                    if (double.IsInfinity(origMinX)) return;


                    // исходные bounding box
                    double origLeft = origMinX;
                    double origTop = origMinY;
                    // Width and height are at least 1, so the scale divisions below never divide
                    // by zero.
                    double origWidth = Math.Max(1, origMaxX - origMinX);
                    double origHeight = Math.Max(1, origMaxY - origMinY);

                    // вычислим, куда система хочет расположить targetRect (в виде временной геометрии)
                    double targetLeft = origLeft;
                    double targetTop = origTop;
                    double targetWidth = origWidth;
                    double targetHeight = origHeight;


                    // В зависимости от handleIndex применяем delta
                    switch (handleIndex)
                    {
                        // Left and top handles move the origin and shrink the size by the same
                        // change, so the opposite edge stays fixed; right and bottom handles
                        // change the size only.
                        case 0: // TopLeft
                            targetLeft += e.HorizontalChange;
                            targetTop += e.VerticalChange;
                            targetWidth -= e.HorizontalChange;
                            targetHeight -= e.VerticalChange;
                            break;
                        case 1: // Top
                            targetTop += e.VerticalChange;
                            targetHeight -= e.VerticalChange;
                            break;
                        case 2: // TopRight
                            targetTop += e.VerticalChange;
                            targetWidth += e.HorizontalChange;
                            targetHeight -= e.VerticalChange;
                            break;
                        case 3: // Right
                            targetWidth += e.HorizontalChange;
                            break;
                        case 4: // BottomRight
                            targetWidth += e.HorizontalChange;
                            targetHeight += e.VerticalChange;
                            break;
                        case 5: // Bottom
                            targetHeight += e.VerticalChange;
                            break;
                        case 6: // BottomLeft
                            targetLeft += e.HorizontalChange;
                            targetHeight += e.VerticalChange;
                            targetWidth -= e.HorizontalChange;
                            break;
                        case 7: // Left
                            targetLeft += e.HorizontalChange;
                            targetWidth -= e.HorizontalChange;
                            break;
                    }


                    // With grid 15 and a right-handle drag of +20 on a width of 90, the target
                    // width 110 snaps to 105.
                    targetLeft = Snap(targetLeft);
                    targetTop = Snap(targetTop);
                    targetWidth = Snap(targetWidth);
                    targetHeight = Snap(targetHeight);


                    // Минимальная ширина/высота в локальных координатах
                    if (targetWidth < 40)
                    {
                        // When a left-side handle shrinks the box below 40, the left edge is
                        // pulled back by the shortfall so the right edge stays where it was.
                        double excess = 40 - targetWidth;
                        // если ручка слева — компенсируем сдвиг по left, чтобы фиксированной оставалась правая сторона
                        if (handleIndex == 0 || handleIndex == 6 || handleIndex == 7)
                        {
                            targetLeft -= excess;
                        }
                        targetWidth = 40;
                    }
                    if (targetHeight < 40)
                    {
                        double excess = 40 - targetHeight;
                        if (handleIndex == 0 || handleIndex == 1 || handleIndex == 2)
                        {
                            targetTop -= excess;
                        }
                        targetHeight = 40;
                    }

                    // scale factors
                    double scaleX = targetWidth / origWidth;
                    // Continuing the example above, a width of 90 going to 105 gives a scaleX of
                    // about 1.167.
                    double scaleY = targetHeight / origHeight;


                    if (scaleX < 1)
                    {
                        // When shrinking, the scale is raised to the largest 40/Width among the
                        // selected items, so no item would drop below 40; an item 80 wide needs a
                        // scale of at least 0.5.
                        double minVmScaleX = _currentSelectedForResize.Max(vm => 40.0 / vm.Width); // наибольшее требование по X
                        if (scaleX < minVmScaleX)
                        {
                            // The extra width from raising the scale is moved onto the left edge
                            // for left-side handles, again keeping the right edge fixed.
                            double excessSX = (minVmScaleX - scaleX) * origWidth;
                            scaleX = minVmScaleX;
                            targetWidth = scaleX * origWidth;
                            // если ручка слева — сдвигаем targetLeft чтобы scale относился к правой стороне
                            if (handleIndex == 0 || handleIndex == 6 || handleIndex == 7)
                            {
                                targetLeft -= excessSX;
                            }
                        }
                    }

                    if (scaleY < 1)
                    {
                        double minVmScaleY = _currentSelectedForResize.Max(vm => 40.0 / vm.Height);
                        if (scaleY < minVmScaleY)
                        {
                            double excessSY = (minVmScaleY - scaleY) * origHeight;
                            scaleY = minVmScaleY;
                            targetHeight = scaleY * origHeight;
                            if (handleIndex == 0 || handleIndex == 1 || handleIndex == 2)
                            {
                                targetTop -= excessSY;
                            }
                        }
                    }

                    // Применяем расчёт к каждому выделенному объекту
                    var deltaLeft = targetLeft - origLeft;
                    // Each item keeps its offset from the box's top-left corner, scaled by the
                    // same factors, so the layout of the selection is kept while it grows or
                    // shrinks.
                    var deltaTop = targetTop - origTop;

                    foreach (var vm in _currentSelectedForResize)
                    {
                        double relLeft = vm.X - origLeft;
                        double relTop = vm.Y - origTop;

                        vm.X = Snap(origLeft + deltaLeft + relLeft * scaleX);
                        vm.Y = Snap(origTop + deltaTop + relTop * scaleY);
                        // In the example the item at X 30 stays at 30 and its width becomes
                        // Snap(105), which is 105; sizes below 40 are raised to 40 before
                        // snapping.
                        vm.Width = Snap(Math.Max(40, vm.Width * scaleX));
                        vm.Height = Snap(Math.Max(40, vm.Height * scaleY));
                    }




                    // Обновляем adorner координаты 
                    try
                    {
                        // Asks each adorner's layer to redraw so frames follow the new sizes at
                        // once; any exception during this refresh is ignored.
                        foreach (var a in _singleAdorners.Values)
                        {
                            var fe = a.AdornedElement as FrameworkElement;
                            if (fe != null)
                            {
                                var layer = AdornerLayer.GetAdornerLayer(fe);
                                layer?.Update(fe);
                            }
                        }
                    }
                    catch { }
                    e.Handled = true;
                };
            }


            // Подписываем на события
            _currentSelectedForResize = selected;
            // The selection list is stored before adorners are built, so the shared handler always
            // sees the items that have frames.
            foreach (var vm in selected)
            {
                var container = FindElementContainer(vm);
                if (container != null && _adornerLayer != null)
                {
                    // Items without a generated container, or with no adorner layer available, get
                    // no frame and cannot be resized.
                    var adorner = new ResizeAdorner(container, vm);
                    adorner.UnsubscribeThumbDelta(); // Удаляем внутреннюю обработку
                                                     // Подписываем каждый thumb на разделяемый обработчик
                    foreach (var thumb in adorner.Thumbs)
                        thumb.DragDelta += _sharedDragDeltaHandler;

                    _adornerLayer.Add(adorner);
                    // The dictionary lets ClearAllAdorners remove exactly the adorners this method
                    // added.
                    _singleAdorners[vm] = adorner;
                }
            }
        }
        private void ClearAllAdorners()
        {
            // Without an adorner layer nothing was added, so the dictionary is left as it is.
            if (_adornerLayer == null) return;

            foreach (var adorner in _singleAdorners.Values)
                _adornerLayer.Remove(adorner);

            _singleAdorners.Clear();

            if (_groupAdorner != null)
            {
                _adornerLayer.Remove(_groupAdorner);
                _groupAdorner = null;
            }

            
        }
        /// <summary>
        /// Walks up the visual tree to the first FrameworkElement whose DataContext is a
        /// CustomElement; it stops at the first ContentPresenter and returns that presenter
        /// whatever its DataContext, and returns null when it reaches the root.
        /// </summary>
        private FrameworkElement FindElementUnderMouse(DependencyObject obj)
        {
            while (obj != null && !(obj is ContentPresenter))
            {
                if (obj is FrameworkElement el && el.DataContext is CustomElement)
                    return el;
                obj = VisualTreeHelper.GetParent(obj);
            }
            return obj as FrameworkElement;
        }
        /// <summary>
        /// Looks only at the first ItemsControl among the canvas's direct children and asks its
        /// generator for the item's ContentPresenter; any other container type gives null.
        /// </summary>
        private ContentPresenter FindElementContainer(CustomElement vm)
        {
            if (AssociatedObject == null) return null;

            var list = AssociatedObject.Children.OfType<ItemsControl>().FirstOrDefault();
            var container = list?.ItemContainerGenerator.ContainerFromItem(vm) as ContentPresenter;

            // Если контейнер отсутствует, возвращаем null
            return container ?? null;
        }
        

    }
}
