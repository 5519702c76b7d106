/*
 * Exposes the search text and four commands (clear text, collapse keyboard, cancel and enter) as
 * dependency properties that can take bindings. The code-behind itself only handles a button click
 * that empties the inner InputBox and focuses it again.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace TelviDor.WPF.Controls;

public partial class SearchWithKeyboardControl : UserControl
{
    /// <summary>
    /// Registered without metadata, so the default is null and bindings are one-way unless they ask
    /// for two-way.
    /// </summary>
    public static readonly DependencyProperty SearchProperty = DependencyProperty.Register(
    nameof(Search), typeof(string), typeof(SearchWithKeyboardControl));

    public string Search
    {
        get
        {
            return (string)GetValue(SearchProperty);
        }
        set { SetValue(SearchProperty, value); }
    }

    /// <summary>
    /// The command properties have no default either, so each stays null until it is set or bound.
    /// </summary>
    public static readonly DependencyProperty ClearTextCommandProperty = DependencyProperty.Register(
    nameof(ClearTextCommand), typeof(ICommand), typeof(SearchWithKeyboardControl));

    public ICommand ClearTextCommand
    {
        get
        {
            return (ICommand)GetValue(ClearTextCommandProperty);
        }
        set { SetValue(ClearTextCommandProperty, value); }
    }

    public static readonly DependencyProperty CollapseKeyboardCommandProperty = DependencyProperty.Register(
        nameof(CollapseKeyboardCommand), typeof(ICommand), typeof(SearchWithKeyboardControl));

    public ICommand CollapseKeyboardCommand
    {
        get
        {
            return (ICommand)GetValue(CollapseKeyboardCommandProperty);
        }
        set { SetValue(CollapseKeyboardCommandProperty, value); }
    }

    public static readonly DependencyProperty CancelCommandProperty = DependencyProperty.Register(
        nameof(CancelCommand), typeof(ICommand), typeof(SearchWithKeyboardControl));

    public ICommand CancelCommand
    {
        get
        {
            return (ICommand)GetValue(CancelCommandProperty);
        }
        set { SetValue(CancelCommandProperty, value); }
    }
    /// <summary>
    /// Declared nullable, unlike the other commands, although its default is null just like theirs.
    /// </summary>
    public static readonly DependencyProperty EnterCommandProperty = DependencyProperty.Register(
        nameof(EnterCommand), typeof(ICommand), typeof(SearchWithKeyboardControl), new PropertyMetadata(default(ICommand)));

    public ICommand? EnterCommand
    {
        get { return (ICommand?)GetValue(EnterCommandProperty); }
        set { SetValue(EnterCommandProperty, value); }
    }

    public SearchWithKeyboardControl()
    {
        InitializeComponent();
    }
    /// <summary>
    /// Empties InputBox directly rather than through ClearTextCommand, then focuses it again so
    /// typing can continue.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        InputBox.Text = string.Empty;
        InputBox.Focus();
    }

    
}
