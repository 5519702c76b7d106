/*
 * Shows one multi-order as a card and builds its action buttons at runtime. Setting MultiOrder
 * runs ChangeVisibility, which switches between the initial placeholder and the detail grid, hides
 * blank phone and address rows and fills the order-type text. When a Can* flag turns true, a
 * Generate* method builds an icon button from the application resources held in the fields.
 * AddCommand then binds that button to the matching command property, passes MultiOrder as its
 * parameter and appends it to CommandsContainer. Buttons appear in the order their flags turn
 * true, and this class never removes them.
 */
using TelviDor.Domain.Entities;
using TelviDor.WPF.Models.Infrastructure;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace TelviDor.WPF.Controls
{
    /// <summary>
    /// Логика взаимодействия для MultiOrderControl.xaml
    /// </summary>
    public partial class MultiOrderControl : UserControl
    {
        #region fields
        /// <summary>
        /// Each brush, geometry and style is looked up once per instance while the control is
        /// constructed, so Application.Current.Resources must already hold these keys by then. A
        /// missing key, or a resource of another type, leaves the field null through the as-cast.
        /// </summary>
        public Geometry CancelIcon = Application.Current.Resources["CancelIcon"] as Geometry;
        public SolidColorBrush RedColor = Application.Current.Resources["DarkRedBrush"] as SolidColorBrush;
        public Geometry CompleteIcon = Application.Current.Resources["XMarkCircleIcon"] as Geometry;
        public SolidColorBrush YellowColor = Application.Current.Resources["YellowBrush"] as SolidColorBrush;
        public Geometry PrintIcon = Application.Current.Resources["PrintIcon"] as Geometry;
        public SolidColorBrush GreenColor = Application.Current.Resources["DarkGreenBrush"] as SolidColorBrush;
        public Geometry MakeOnTheWay = Application.Current.Resources["MakeOnTheWay"] as Geometry;
        public Geometry DoubleCheckMark = Application.Current.Resources["DoubleCheckMark"] as Geometry;
        public SolidColorBrush BlueColor = Application.Current.Resources["BlueBrush"] as SolidColorBrush;
        public Style SvgButton = Application.Current.Resources["SvgButton"] as Style;

        public MultiOrderControl()
        {
            InitializeComponent();
            // The Loaded handler only detaches itself, so it runs for the first Loaded event
            // alone.
            Loaded += TableControl_Loaded;
        }

        #endregion

        #region properties

        /// <summary>
        /// WPF calls the change callback only when the stored value actually changes, so setting
        /// false (the default) or setting true twice in a row adds no button.
        /// </summary>
        public static readonly DependencyProperty CanPrintOrderProperty =
           DependencyProperty.Register("CanPrintOrder", typeof(bool),
           typeof(MultiOrderControl), new PropertyMetadata(false, new PropertyChangedCallback(CanPrintPropertyChanged)));
        public bool CanPrintOrder
        {
            get => (bool)GetValue(CanPrintOrderProperty);
            set => SetValue(CanPrintOrderProperty, value);
        }
        private static void CanPrintPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MultiOrderControl).CanPrintPropertyChangedHandler();
        }
        /// <summary>
        /// A new print button is appended each time the property value changes to true.
        /// </summary>
        private void CanPrintPropertyChangedHandler()
        {
            // Toggling true, false, true appends two print buttons, because the false step neither
            // adds nor removes anything.
            if (CanPrintOrder)
            {
                var printButton = GeneratePrintButton();
                AddCommand(printButton, nameof(PrintOrderCommand));
            }
        }



        public static readonly DependencyProperty CanCancelOrderProperty =
           DependencyProperty.Register("CanCancelOrder", typeof(bool),
           typeof(MultiOrderControl), new PropertyMetadata(false, new PropertyChangedCallback(CanCancelPropertyChanged)));
        public bool CanCancelOrder
        {
            get => (bool)GetValue(CanCancelOrderProperty);
            set => SetValue(CanCancelOrderProperty, value);
        }
        private static void CanCancelPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MultiOrderControl).CanCancelPropertyChangedHandler();
        }
        private void CanCancelPropertyChangedHandler()
        {
            // The condition reads MultiOrder at the moment the flag turns true, so MultiOrder has
            // to be set by then. The cancel button is offered only when ArticulId is 0, the case
            // in which ChangeVisibility keeps the order-type text. A later change to ArticulId
            // neither adds nor removes the button.
            if (CanCancelOrder && MultiOrder.ArticulId == 0)
            {
                var cancelButton = GenerateCancelButton();
                AddCommand(cancelButton, nameof(CancelOrderCommand));
            }
        }


        public static readonly DependencyProperty CanCompleteOrderProperty =
           DependencyProperty.Register("CanCompleteOrder", typeof(bool),
           typeof(MultiOrderControl), new PropertyMetadata(false, new PropertyChangedCallback(CanCompletePropertyChanged)));
        public bool CanCompleteOrder
        {
            get => (bool)GetValue(CanCompleteOrderProperty);
            set => SetValue(CanCompleteOrderProperty, value);
        }
        private static void CanCompletePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MultiOrderControl).CanCompletePropertyChangedHandler();
        }
        /// <summary>
        /// A complete button is appended each time the value changes to true.
        /// </summary>
        private void CanCompletePropertyChangedHandler()
        {
            if (CanCompleteOrder)
            {
                var completeButton = GenerateCompleteButton();
                AddCommand(completeButton, nameof(CompleteOrderCommand));
            }
        }

        public static readonly DependencyProperty CanMakeOnTheWayProperty =
           DependencyProperty.Register("CanMakeOnTheWay", typeof(bool),
           typeof(MultiOrderControl), new PropertyMetadata(false, new PropertyChangedCallback(OnMakeOnTheWayPropertyChanged)));

        public bool CanMakeOnTheWay
        {
            get => (bool)GetValue(CanMakeOnTheWayProperty);
            set => SetValue(CanMakeOnTheWayProperty, value);
        }

        private static void OnMakeOnTheWayPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
        }

        private void OnMakeOnTheWayPropertyChangedHandler()
        {
            var makeOnTheWayButton = GenerateMakeOnTheWay();
            AddCommand(makeOnTheWayButton, nameof(MakeOnTheWayCommand));
        }

        /// <summary>
        /// The command properties only hold commands, and the buttons reach them through the
        /// bindings that AddCommand creates. A command assigned after its button exists therefore
        /// still takes effect.
        /// </summary>
        public static readonly DependencyProperty CancelOrderCommandProperty =
          DependencyProperty.Register("CancelOrderCommand", typeof(ICommand),
          typeof(MultiOrderControl), new PropertyMetadata(null));
        public ICommand CancelOrderCommand
        {
            get => (ICommand)GetValue(CancelOrderCommandProperty);
            set => SetValue(CancelOrderCommandProperty, value);
        }

        public static readonly DependencyProperty PrintOrderCommandProperty =
          DependencyProperty.Register("PrintOrderCommand", typeof(ICommand),
          typeof(MultiOrderControl), new PropertyMetadata(null));
        public ICommand PrintOrderCommand
        {
            get => (ICommand)GetValue(PrintOrderCommandProperty);
            set => SetValue(PrintOrderCommandProperty, value);
        }


        public static readonly DependencyProperty CompleteOrderCommandProperty =
          DependencyProperty.Register("CompleteOrderCommand", typeof(ICommand),
          typeof(MultiOrderControl), new PropertyMetadata(null));
        public ICommand CompleteOrderCommand
        {
            get => (ICommand)GetValue(CompleteOrderCommandProperty);
            set => SetValue(CompleteOrderCommandProperty, value);
        }

        public static readonly DependencyProperty MakeAsReadyCommandProperty =
          DependencyProperty.Register("MakeAsReadyCommand", typeof(ICommand),
          typeof(MultiOrderControl), new PropertyMetadata(null));
        public ICommand MakeAsReadyCommand
        {
            get => (ICommand)GetValue(MakeAsReadyCommandProperty);
            set => SetValue(MakeAsReadyCommandProperty, value);
        }

        public static readonly DependencyProperty MakeOnTheWayCommandProperty =
         DependencyProperty.Register("MakeOnTheWayCommand", typeof(ICommand),
         typeof(MultiOrderControl), new PropertyMetadata(null));
        public ICommand MakeOnTheWayCommand
        {
            get => (ICommand)GetValue(MakeOnTheWayCommandProperty);
            set => SetValue(MakeOnTheWayCommandProperty, value);
        }


        /// <summary>
        /// The change callback reruns ChangeVisibility only when a different MultiOrder instance,
        /// or null, is assigned. Changes to properties inside the current object do not refresh the
        /// card.
        /// </summary>
        public static readonly DependencyProperty MultiOrderProperty =
       DependencyProperty.Register("MultiOrder", typeof(MultiOrder),
       typeof(MultiOrderControl), new PropertyMetadata(null, new PropertyChangedCallback(OnPropertyChanged)));
        public MultiOrder MultiOrder
        {
            get => (MultiOrder)GetValue(MultiOrderProperty);
            set => SetValue(MultiOrderProperty, value);
        }

        private static void OnPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as MultiOrderControl).ChangeVisibility();
        }

        #endregion

        #region methods

        private void TableControl_Loaded(object sender, RoutedEventArgs e)
        {
            // Detaching here keeps later Loaded events, for example after the control is removed
            // and re-added to the tree, from reaching this handler.
            Loaded -= TableControl_Loaded;
        }

        /// <summary>
        /// Initial orders show only the placeholder container, and all others show the details
        /// grid. The phone and address rows are collapsed when their text is blank and visible
        /// otherwise.
        /// </summary>
        public void ChangeVisibility()
        {
            // A null MultiOrder leaves every element as it was, so clearing the property resets
            // neither the visibility nor the order-type text.
            if (MultiOrder == null)
            {
                return;
            }
            // IsInitial swaps the two containers, so exactly one of GridContainer and
            // InitialContainer is visible.
            GridContainer.Visibility = MultiOrder.IsInitial ? Visibility.Collapsed : Visibility.Visible;
            InitialContainer.Visibility = MultiOrder.IsInitial ? Visibility.Visible : Visibility.Collapsed;
            // Whitespace-only text counts as blank. For example, a phone number of "  " hides the
            // PhoneNumber row.
            PhoneNumber.Visibility = string.IsNullOrWhiteSpace(MultiOrder.CustomerPhoneNumber) ? Visibility.Collapsed : Visibility.Visible;
            Address.Visibility = string.IsNullOrWhiteSpace(MultiOrder.CustomerAddress) ? Visibility.Collapsed : Visibility.Visible;

            //Определить где показать статус
            var orderStatusString = string.Empty;
            // Order types other than Delivery and TakeAway leave the text empty unless ArticulId
            // is positive.
            if (MultiOrder.OrderType == OrderType.Delivery)
            {
                orderStatusString = "Доставка";
            } else if (MultiOrder.OrderType == OrderType.TakeAway)
            {
                orderStatusString = "Собой";
            }
            // This check runs after the type checks and overrides them. A Delivery order with
            // ArticulId 5 shows "Кол центр" instead of "Доставка".
            if (MultiOrder.ArticulId > 0)
            {
                orderStatusString = "Кол центр";
            }
            OrderTypeString.Text = orderStatusString;
        }

        /// <summary>
        /// The command and its parameter are bound by name to this control, so later changes to the
        /// command property and to MultiOrder reach the button.
        /// </summary>
        private void AddCommand(Button button, string bindingCommand)
        {
            // The source is this control rather than the DataContext, so the path names a
            // dependency property of MultiOrderControl, such as PrintOrderCommand.
            var comamndBinding = new System.Windows.Data.Binding(bindingCommand);
            comamndBinding.Source = this;
            button.SetBinding(Button.CommandProperty, comamndBinding);
            // Every button receives the same MultiOrder as its command parameter, and the binding
            // follows later reassignments of MultiOrder.
            button.SetBinding(Button.CommandParameterProperty, new System.Windows.Data.Binding(nameof(MultiOrder)) { Source = this });
            // The 5-unit right margin spaces the buttons, which are appended one after another to
            // CommandsContainer.
            button.Margin = new Thickness(0, 0, 5, 0);
            button.Background = Brushes.Transparent;
            // Margin and Background are set as local values, which take precedence over any
            // setters for the same properties in the SvgButton style.
            button.Style = SvgButton;
            CommandsContainer.Children.Add(button);
        }

        private Button GenerateMakeOnTheWay()
        {
            var path = new System.Windows.Shapes.Path
            {
                Data = MakeOnTheWay,
                Height = 25
            };
            // Fill stretches the geometry to the path's 25-unit height and to whatever width
            // layout gives it, so icons of different sizes render at the same height.
            path.Stretch = System.Windows.Media.Stretch.Fill;
            path.Fill = BlueColor;
            // Only this button sets its own Height; the other Generate methods let the button size
            // itself around the 25-unit path.
            var button = new Button
            {
                Content = path,
                Height = 25
            };

            return button;
        }

        /// <summary>
        /// Built the same way as the other icon buttons, but with the print geometry and the green
        /// brush.
        /// </summary>
        private Button GeneratePrintButton()
        {
            var path = new System.Windows.Shapes.Path
            {
                Data = PrintIcon,
                Height = 25
            };
            path.Stretch = System.Windows.Media.Stretch.Fill;
            path.Fill = GreenColor;
            var button = new Button
            {
                Content = path,
            };

            return button;
        }


        private Button GenerateCompleteButton()
        {
            var path = new System.Windows.Shapes.Path
            {
                Data = CompleteIcon,
                Height = 25
            };
            path.Stretch = System.Windows.Media.Stretch.Fill;
            path.Fill = YellowColor;
            var button = new Button
            {
                Content = path,
            };

            return button;
        }

        private Button GenerateCancelButton()
        {
            var path = new System.Windows.Shapes.Path
            {
                Data = CancelIcon,
                Height = 25
            };
            path.Stretch = System.Windows.Media.Stretch.Fill;
            path.Fill = RedColor;
            var button = new Button
            {
                Content = path,
            };

            return button;
        }
        #endregion
    }
}
