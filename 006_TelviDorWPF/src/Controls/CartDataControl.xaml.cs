/*
 * Defines a user control with bindable properties for a title, a decimal amount, arbitrary
 * top-right content, a brush and an optional click command. Only ClickCommand has a change
 * callback, which shows ClickBtn when a command is set and collapses it when the command is
 * cleared.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Input;

namespace TelviDor.WPF.Controls;

/// <summary>
///     Логика взаимодействия для CartDataControl.xaml
/// </summary>
public partial class CartDataControl : UserControl
{
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register(
            nameof(Title),
            typeof(string),
            typeof(CartDataControl),
            new PropertyMetadata(default(string)));

    public static readonly DependencyProperty AmountProperty =
        DependencyProperty.Register(
            nameof(Amount),
            typeof(decimal),
            typeof(CartDataControl),
            new PropertyMetadata(decimal.Zero));

    public static readonly DependencyProperty TopRightContentProperty =
        DependencyProperty.Register(
            nameof(TopRightContent),
            typeof(object),
            typeof(CartDataControl),
            new PropertyMetadata(default(object)));

    /// <summary>
    /// Defaults to a transparent brush, so an unset Color paints nothing instead of being null.
    /// </summary>
    public static readonly DependencyProperty ColorProperty =
        DependencyProperty.Register(
            nameof(Color),
            typeof(Brush),
            typeof(CartDataControl),
            new PropertyMetadata(Brushes.Transparent));

    /// <summary>
    /// WPF runs the change callback only when the value changes, so with the null default it does
    /// not fire until a command is assigned; until then ClickBtn keeps whatever visibility the
    /// markup gives it.
    /// </summary>
    public static readonly DependencyProperty ClickCommandProperty =
        DependencyProperty.Register(
            nameof(ClickCommand),
            typeof(ICommand),
            typeof(CartDataControl),
            new PropertyMetadata(null, OnClickCommandChanged));

    public CartDataControl()
    {
        InitializeComponent();
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public decimal Amount
    {
        get => (decimal)GetValue(AmountProperty);
        set => SetValue(AmountProperty, value);
    }

    public object TopRightContent
    {
        get => GetValue(TopRightContentProperty);
        set => SetValue(TopRightContentProperty, value);
    }

    public Brush Color
    {
        get => (Brush)GetValue(ColorProperty);
        set => SetValue(ColorProperty, value);
    }

    public ICommand ClickCommand
    {
        get => (ICommand)GetValue(ClickCommandProperty);
        set => SetValue(ClickCommandProperty, value);
    }

    private static void OnClickCommandChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        // The pattern check guards the cast, because the callback receives a general
        // DependencyObject.
        if (d is CartDataControl control)
        {
            control.HandleClickButtonVisibility();
        }
    }

    private void HandleClickButtonVisibility()
    {
        // For example, binding a command makes the button Visible, and setting ClickCommand back
        // to null collapses it so it takes no layout space.
        ClickBtn.Visibility = ClickCommand != null ? Visibility.Visible : Visibility.Collapsed;
    }
}
