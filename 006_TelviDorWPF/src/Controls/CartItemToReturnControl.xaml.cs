/*
 * Provides a user control that exposes one bindable command, ReturnItemCommand, which defaults to
 * null; the code-behind only loads the markup.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelviDor.WPF.Controls;

/// <summary>
///     Логика взаимодействия для CartItemToReturnControl.xaml
/// </summary>
public partial class CartItemToReturnControl : UserControl
{
    /// <summary>
    /// No change callback is registered, so assigning the command has no side effect here.
    /// </summary>
    public static readonly DependencyProperty ReturnItemCommandProperty =
        DependencyProperty.Register(
            nameof(ReturnItemCommand),
            typeof(ICommand),
            typeof(CartItemToReturnControl),
            new PropertyMetadata(default(ICommand)));

    public ICommand ReturnItemCommand
    {
        get => (ICommand)GetValue(ReturnItemCommandProperty);
        set => SetValue(ReturnItemCommandProperty, value);
    }

    public CartItemToReturnControl()
    {
        InitializeComponent();
    }
}
