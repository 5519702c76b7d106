/*
 * Builds an on-screen keyboard whose keys come from a per-language JSON layout under
 * Resources/Keyboards next to the executable, and feeds their input into the bound TargetTextBox.
 * The language starts from the current system input language, or en if that is not in the
 * supported list. The layout is rebuilt when Windows reports a change to a supported input
 * language through the window hook, when a language is picked from the language button's menu, or
 * when caps lock is toggled. Every rebuild goes through LoadLayout, which clears the panel,
 * recreates the key rows and a bottom row of language, space and cancel buttons, and hands focus
 * back to the target box. Character keys edit the target's text directly, space and backspace send
 * simulated key presses to the focused box, and Enter and Cancel only run the bound commands.
 */
using TelviDor.WPF.Helpers;
using TelviDor.WPF.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Interop;
using System.Windows.Media;
using WindowsInput;
using MenuItem = System.Windows.Controls.MenuItem;
using UserControl = System.Windows.Controls.UserControl;

namespace TelviDor.WPF.Controls;

public partial class OnScreenKeyboardControl : UserControl
{
    /// <summary>
    /// Window source taken on Loaded and kept so that the same hook can be removed on Unloaded.
    /// </summary>
    private HwndSource _hwndSource;
    /// <summary>
    /// Control widths below this, in device-independent units, collapse the keys that IsOptionalKey
    /// matches (see CheckButtonsVisibility).
    /// </summary>
    public const double MinWidthToHide = 700;
    private Button _localizationBtn;
    /// <summary>
    /// Caps state survives layout rebuilds; only Caps_Click flips it, and only
    /// ReloadKeyboardWithCurrentLanguage applies it to key labels.
    /// </summary>
    private bool _isCapsLockOn;
    private readonly InputSimulator _inputSimulator;
    /// <summary>
    /// Caps lock button of the current layout, or null when the layout has none or DisplayCapsLock
    /// hides it; LoadLayout unsubscribes the old one before it builds new keys.
    /// </summary>
    private Button _capsLockBtn;
    /// <summary>
    /// Culture whose two-letter name picks the JSON file for reloads and labels the language
    /// button.
    /// </summary>
    private CultureInfo _currentCulterInfo;
    /// <summary>
    /// Win32 message a window receives after its input language changes; handled in HwndHook.
    /// </summary>
    private const int WM_INPUTLANGCHANGE = 0x0051;

    /// <summary>
    /// Minimum key size taken from the main window's current width: 50 when the width is 1080 or
    /// less, 60 otherwise. It is read as each button is built, so it changes only on a rebuild.
    /// </summary>
    public double MinH => Application.Current.MainWindow.ActualWidth <= 1080 ? 50 : 60;
    public double MinW = 65;

    /// <summary>
    /// Only these languages are loaded automatically from the system input language. The language
    /// menu can ask for others, which load only if a matching JSON file can be read.
    /// </summary>
    private string[] _allowedLang = ["ru", "en", "uz"];

    public OnScreenKeyboardControl()
    {
        InitializeComponent();

        _inputSimulator = new InputSimulator();
        var lang = KeyboardLayoutHelper.GetCurrentInputLanguage();
        if (!_allowedLang.Contains(lang))
            lang = "en";

        _currentCulterInfo = CultureInfo.GetCultureInfo(lang);


        // If reading, parsing or building the detected language's layout throws, the English
        // layout is loaded instead.
        try
        {
            var loadedKeyboard = LoadKeyboard(lang);
            LoadLayout(loadedKeyboard);
        }
        catch (Exception)
        {
            var loadedKeyboard = LoadKeyboard("en");
            LoadLayout(loadedKeyboard);
        }


        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
        // Optional-key visibility is recomputed on every resize.
        SizeChanged += (s, e) =>
        {
            var width = this.ActualWidth;
            CheckButtonsVisibility(width);
        };
    }


    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // The source exists only once the control sits in a window, so the hook is attached here
        // and not in the constructor.
        _hwndSource = PresentationSource.FromVisual(this) as HwndSource;
        _hwndSource?.AddHook(HwndHook);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        CleanupLocalizationButton();
        // Detaching stops the window from routing messages to a control that has left the tree.
        _hwndSource?.RemoveHook(HwndHook);
        _hwndSource = null;
    }

    /// <summary>
    /// Collapses optional keys when the width is below MinWidthToHide and shows every key
    /// otherwise. For example, at width 650 Enter, Caps lock and = collapse, and at 700 they
    /// reappear. Only the StackPanel key rows are walked, so the bottom Grid row is never touched.
    /// </summary>
    private void CheckButtonsVisibility(double width)
    {
        bool shouldHideOthers = width < MinWidthToHide;

        foreach (var wrapPanel in KeyboardPanel.Children.OfType<StackPanel>())
        {
            foreach (var button in wrapPanel.Children.OfType<Button>())
            {
                if (shouldHideOthers && IsOptionalKey(button))
                {
                    button.Visibility = System.Windows.Visibility.Collapsed;
                }
                else
                {
                    button.Visibility = System.Windows.Visibility.Visible;
                }
            }
        }
    }


    /// <summary>
    /// Matches on the button's displayed text, so it depends on the exact labels in the layout
    /// JSON.
    /// </summary>
    private bool IsOptionalKey(Button btn)
    {
        return btn.Content?.ToString() == "Enter" || btn.Content?.ToString() == "Caps lock" || btn.Content?.ToString() == "=";
    }

    /// <summary>
    /// On an input-language change, a supported language rebuilds the layout for that language and
    /// an unsupported one leaves the current layout. The message is marked handled in both cases.
    /// </summary>
    private IntPtr HwndHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
    {
        if (msg == WM_INPUTLANGCHANGE)
        {
            var lang = KeyboardLayoutHelper.GetCurrentInputLanguage();
            if (_allowedLang.Contains(lang))
            {
                _currentCulterInfo = CultureInfo.GetCultureInfo(lang);
                // Dispatcher.Invoke runs the rebuild synchronously on the UI thread.
                Dispatcher.Invoke(() =>
                {
                    var loadedKeyboard = LoadKeyboard(lang);
                    LoadLayout(loadedKeyboard);
                });
            }

            handled = true;
        }

        return IntPtr.Zero;
    }

    /// <summary>
    /// Copied onto the Enter key's IsDefault when the layout is built, so the window's Enter key
    /// activates that button; defaults to true.
    /// </summary>
    public static readonly DependencyProperty IsEnterDefaultProperty = DependencyProperty.Register(
        nameof(IsEnterDefault), typeof(bool), typeof(OnScreenKeyboardControl), new PropertyMetadata(true));

    public bool IsEnterDefault
    {
        get { return (bool)GetValue(IsEnterDefaultProperty); }
        set { SetValue(IsEnterDefaultProperty, value); }
    }

    /// <summary>
    /// Text box the keys write to; setting it moves focus to the new box. While it is null, key,
    /// space and backspace clicks do nothing.
    /// </summary>
    public static readonly DependencyProperty TargetTextBoxProperty = DependencyProperty.Register(
        nameof(TargetTextBox), typeof(TextBox), typeof(OnScreenKeyboardControl), new PropertyMetadata(default(TextBox), TargetTextBoxChanged));

    public TextBox? TargetTextBox
    {
        get { return (TextBox?)GetValue(TargetTextBoxProperty); }
        set { SetValue(TargetTextBoxProperty, value); }
    }

    /// <summary>
    /// Run by the Enter key only when CanExecute(null) returns true; the Enter key never inserts a
    /// newline itself.
    /// </summary>
    public static readonly DependencyProperty EnterCommandProperty = DependencyProperty.Register(
        nameof(EnterCommand), typeof(ICommand), typeof(OnScreenKeyboardControl), new PropertyMetadata(default(ICommand)));

    public ICommand? EnterCommand
    {
        get { return (ICommand?)GetValue(EnterCommandProperty); }
        set { SetValue(EnterCommandProperty, value); }
    }

    /// <summary>
    /// Run by the Cancel button under the same CanExecute(null) check.
    /// </summary>
    public static readonly DependencyProperty CancelCommandProperty =
        DependencyProperty.Register(nameof(CancelCommand), typeof(ICommand), typeof(OnScreenKeyboardControl));

    public ICommand? CancelCommand
    {
        get { return (ICommand?)GetValue(CancelCommandProperty); }
        set { SetValue(CancelCommandProperty, value); }
    }

    /// <summary>
    /// Read only while LoadLayout builds rows, and when false the caps lock key is left out. It has
    /// no change callback, so a new value shows on the next rebuild.
    /// </summary>
    public static readonly DependencyProperty DisplayCapsLockProperty = DependencyProperty.Register(
        nameof(DisplayCapsLock), typeof(bool), typeof(OnScreenKeyboardControl), new PropertyMetadata(true));

    public bool DisplayCapsLock
    {
        get { return (bool)GetValue(DisplayCapsLockProperty); }
        set { SetValue(DisplayCapsLockProperty, value); }
    }

    /// <summary>
    /// When false, the Enter key is left out at build time; the change callback only refocuses the
    /// target box.
    /// </summary>
    public static readonly DependencyProperty DisplayEnterProperty = DependencyProperty.Register(
        nameof(DisplayEnter), typeof(bool), typeof(OnScreenKeyboardControl), new PropertyMetadata(true, DisplayKeyChanged));

    public bool DisplayEnter
    {
        get { return (bool)GetValue(DisplayEnterProperty); }
        set { SetValue(DisplayEnterProperty, value); }
    }

    private static void DisplayKeyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is OnScreenKeyboardControl control)
        {
            control.FocusToInput();
        }
    }

    private static void TargetTextBoxChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        if (d is OnScreenKeyboardControl control)
        {
            control.FocusToInput();
        }
    }

    /// <summary>
    /// Reads and deserializes &lt;base directory&gt;/Resources/Keyboards/&lt;key&gt;.json. It
    /// throws if the file is missing or invalid and returns null if the file holds JSON null.
    /// </summary>
    private KeyboardLayout? LoadKeyboard(string key)
    {
        var keyboardList = JsonConvert.DeserializeObject<KeyboardLayout>(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Resources", "Keyboards", key + ".json")));

        return keyboardList;
    }

    /// <summary>
    /// Rebuilds the whole keyboard from layout, which must not be null because its Rows are read
    /// directly. Old buttons are cleared first, and the caps lock and language buttons lose their
    /// handlers before new ones replace them.
    /// </summary>
    private void LoadLayout(KeyboardLayout? layout)
    {
        KeyboardPanel.Children.Clear();

        if (_capsLockBtn != null)
            _capsLockBtn.Click -= Caps_Click;

        _capsLockBtn = null;

        foreach (var rowKeys in layout.Rows)
        {
            var rowPanel = new StackPanel
            {
                Margin = new System.Windows.Thickness(0, 2, 0, 2),
                HorizontalAlignment = System.Windows.HorizontalAlignment.Center, 
                Orientation = System.Windows.Controls.Orientation.Horizontal
            };

            foreach (var key in rowKeys)
            {
                var keyBtn = new Button
                {
                    Content = key.Key,
                    Margin = new System.Windows.Thickness(2),
                    Padding = new System.Windows.Thickness(10, 5, 10, 5),
                    MinWidth = MinH,
                    MinHeight = MinW,
                    Style = (Style)FindResource("KeyboardButtonStyle"),

                };

                // A width from the JSON overrides automatic sizing; without it, the button sizes
                // to its content and minimums.
                if(key.Width is not null)
                {
                    keyBtn.Width = key.Width.Value;
                }

                // Accepts any string BrushConverter understands, e.g. "#EEE" or a named colour.
                if(!string.IsNullOrEmpty(key.Background))
                {
                    var converter = new BrushConverter();
                    keyBtn.Background = (System.Windows.Media.Brush)converter.ConvertFromString(key.Background);
                }

                // Hidden keys are skipped before any Click is wired, so nothing subscribes to a
                // button that is never added.
                if (key.KeyType == System.Windows.Input.Key.Capital && !DisplayCapsLock)
                    continue;

                if (key.KeyType == System.Windows.Input.Key.Return && !DisplayEnter)
                    continue;

                switch (key.KeyType)
                {
                    case System.Windows.Input.Key.Back:
                        keyBtn.Style = (Style)FindResource("DangerKeyboardButtonStyle");
                        keyBtn.Click += Backspace_Click;
                        break;
                    case System.Windows.Input.Key.Return:
                        keyBtn.Style = (Style)FindResource("AccentKeyboardButtonStyle");
                        keyBtn.IsDefault = IsEnterDefault;
                        keyBtn.Click += Enter_Click;
                        break;

                    case System.Windows.Input.Key.Capital:
                        // Kept so that later caps toggles can recolour it and the next rebuild can
                        // detach its handler.
                        _capsLockBtn = keyBtn;
                        _capsLockBtn.Style = (Style)FindResource("AccentKeyboardButtonStyle");
                        _capsLockBtn.Click += Caps_Click;
                        break;

                    // Every other key type, letters included, goes through Key_Click, which
                    // inserts the button's text.
                    default:
                        keyBtn.Click += Key_Click;
                        break;
                }

                rowPanel.Children.Add(keyBtn);
            }

            KeyboardPanel.Children.Add(rowPanel);
        }

        // Releases the previous language button's handlers and menu before a new one is created.
        CleanupLocalizationButton();

        // Bottom row: the language button sits in the auto-sized first column, space fills the
        // star column and cancel takes the auto-sized last column.
        var keyPadGrid = new Grid()
        {
            Margin = new Thickness(0, 2, 0, 2)
        };

        keyPadGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });
        keyPadGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = new GridLength(1, GridUnitType.Star) });
        keyPadGrid.ColumnDefinitions.Add(new ColumnDefinition() { Width = GridLength.Auto });

        var mySpaceBtn = new Button
        {
            Content = "Space",
            Margin = new System.Windows.Thickness(2),
            Padding = new System.Windows.Thickness(10, 5, 10, 5),
            MinWidth = MinW,
            MinHeight = MinH,
            Style = (Style)FindResource("KeyboardButtonStyle")
        };
        mySpaceBtn.Click += Space_Click;
        Grid.SetColumn(mySpaceBtn, 1);

        // GetLocalizationBtn sets no column, so the button stays in column 0.
        keyPadGrid.Children.Add(GetLocalizationBtn());
        keyPadGrid.Children.Add(mySpaceBtn);
        keyPadGrid.Children.Add(CreateCancelBtn());

        KeyboardPanel.Children.Add(keyPadGrid);

        // Space and backspace send OS key presses to whatever has focus, so focus goes back to the
        // target box after each rebuild.
        FocusToInput();
    }



    /// <summary>
    /// IsCancel makes the Escape key click this button while it is in the window.
    /// </summary>
    private Button CreateCancelBtn()
    {
        var cancelBtn = new Button
        {
            Content = Properties.Resources.Cancel,
            Margin = new System.Windows.Thickness(2),
            Padding = new System.Windows.Thickness(10, 5, 10, 5),
            MinWidth = 120,
            MinHeight = MinH,
            Style = (Style)FindResource("DangerKeyboardButtonStyle"),
            IsCancel = true

        };
        // Replaces the padding set in the initializer with a narrower one.
        cancelBtn.Padding = new System.Windows.Thickness(5, 0, 5, 0);

        cancelBtn.Click += CancelBtn_Click;

        Grid.SetColumn(cancelBtn, 2);

        return cancelBtn;
    }

    private void CancelBtn_Click(object sender, RoutedEventArgs e)
    {
        if (CancelCommand?.CanExecute(null) == true)
            CancelCommand?.Execute(null);
    }

    /// <summary>
    /// Creates a fresh language button labelled with the current culture's two-letter name, e.g.
    /// "en". Its context menu lists every system input language, each tagged with its CultureInfo.
    /// Any earlier button's menu items are unsubscribed first; after CleanupLocalizationButton the
    /// field is already null, and that step is skipped.
    /// </summary>
    private Button GetLocalizationBtn()
    {
        if (_localizationBtn?.ContextMenu is not null)
        {
            foreach (var item in _localizationBtn.ContextMenu.Items)
                ((MenuItem)item).Click -= LanguageMenuItem_Click;
        }

        var installedLanguges = SystemLocalizationHelper.GetSystemInputLanguages();
        _localizationBtn = new Button
        {
            Content = _currentCulterInfo.TwoLetterISOLanguageName,
            Margin = new System.Windows.Thickness(2),
            Padding = new System.Windows.Thickness(10, 5, 10, 5),
            MinWidth = MinW,
            MinHeight = MinH,
            Style = (Style)FindResource("KeyboardButtonStyle"),
        };

        var menu = new ContextMenu();

        foreach (var lc in installedLanguges)
        {
            var menuItem = new MenuItem
            {
                Header = lc.NativeName,
                Tag = lc
            };
            menuItem.Click += LanguageMenuItem_Click;
            menu.Items.Add(menuItem);
        }
        FillWithStyle(menu);

        _localizationBtn.ContextMenu = menu;
        _localizationBtn.Click += LocalizationBtn_Click;

        return _localizationBtn;
    }

    /// <summary>
    /// Switches to the picked language unless it has the same two-letter name as the current one.
    /// The JSON is loaded before any state changes, so an unreadable file leaves the culture and
    /// layout untouched.
    /// </summary>
    private void LanguageMenuItem_Click(object sender, RoutedEventArgs e)
    {
        var localizationItem = (sender as MenuItem)?.Tag as CultureInfo;

        if (localizationItem is null)
            return;

        if (_currentCulterInfo.TwoLetterISOLanguageName == localizationItem.TwoLetterISOLanguageName)
            return;

        KeyboardLayout? loadedKeyboard;
        try
        {
            loadedKeyboard = LoadKeyboard(localizationItem.TwoLetterISOLanguageName);
        }
        catch (Exception)
        {
            return;
        }

        _currentCulterInfo = localizationItem;

        LoadLayout(loadedKeyboard);
        // Set after the rebuild, so the new button's label is upper-cased, e.g. "ru" becomes "RU";
        // rebuilds from other paths show the lower-case name.
        _localizationBtn.Content = localizationItem.TwoLetterISOLanguageName.ToUpper();
        TargetTextBox?.Focus();

    }

    /// <summary>
    /// Focus must be on the target before the simulated SPACE press, because the synthetic key goes
    /// to the focused element.
    /// </summary>
    private void Space_Click(object sender, RoutedEventArgs e)
    {
        if (TargetTextBox == null)
            return;

        TargetTextBox.Focus();
        _inputSimulator.Keyboard.KeyPress(WindowsInput.Native.VirtualKeyCode.SPACE);
    }

    /// <summary>
    /// Replaces the selection, or inserts at the caret when nothing is selected, with the button's
    /// text. E.g. Text "abcd", SelectionStart 1, SelectionLength 2, key "x": Remove(1, 2) gives
    /// "ad", Insert gives "axd", and the caret moves to 2.
    /// </summary>
    private void Key_Click(object sender, RoutedEventArgs e)
    {
        if(TargetTextBox is null)
            return;

        if (sender is Button btn)
        {
            // An unfocusable key leaves focus in the target box when it is clicked.
            btn.Focusable = false;
        }

        var key = (sender as Button)?.Content?.ToString() ?? string.Empty; 
        
        if (TargetTextBox != null)
        {
            int caretIndex = TargetTextBox.SelectionStart;
            int selectionLength = TargetTextBox.SelectionLength;

            // Brace tokens let a layout key act as backspace, space or newline through this
            // handler. With no selection and the caret at 3 in "abcd", the result is "abd" with
            // the caret at 2; at caret 0 nothing is deleted.
            if (key == "{BKSP}")
            {
                if (selectionLength > 0)
                {
                    TargetTextBox.Text = TargetTextBox.Text.Remove(caretIndex, selectionLength);
                    // Assigning Text moves the caret, so the caret is set again after every edit.
                    TargetTextBox.CaretIndex = caretIndex;
                }
                else if (caretIndex > 0)
                {
                    TargetTextBox.Text = TargetTextBox.Text.Remove(caretIndex - 1, 1);
                    TargetTextBox.CaretIndex = caretIndex - 1;
                }
            }
            else if (key == "{SPACE}")
            {
                TargetTextBox.Text = TargetTextBox.Text.Remove(caretIndex, selectionLength).Insert(caretIndex, " ");
                TargetTextBox.CaretIndex = caretIndex + 1;
            }
            else if (key == "{ENTER}")
            {
                TargetTextBox.Text = TargetTextBox.Text.Remove(caretIndex, selectionLength).Insert(caretIndex, Environment.NewLine);
                // The caret skips the whole newline sequence, which is two characters for "\r\n".
                TargetTextBox.CaretIndex = caretIndex + Environment.NewLine.Length;
            }
            else
            {
                TargetTextBox.Text = TargetTextBox.Text.Remove(caretIndex, selectionLength).Insert(caretIndex, key);
                TargetTextBox.CaretIndex = caretIndex + key.Length;
            }

            TargetTextBox.Focus();
        }
    }

    /// <summary>
    /// Unlike the {BKSP} token, this sends an OS backspace to the focused target, and it does
    /// nothing when the text is empty.
    /// </summary>
    private void Backspace_Click(object sender, RoutedEventArgs e)
    {
        if (TargetTextBox == null || string.IsNullOrEmpty(TargetTextBox.Text))
            return;

        TargetTextBox.Focus();

        _inputSimulator.Keyboard.KeyPress(WindowsInput.Native.VirtualKeyCode.BACK);
    }

    private void Enter_Click(object sender, RoutedEventArgs e)
    {
        if (EnterCommand?.CanExecute(null) == true)
            EnterCommand?.Execute(null);
    }

    

    /// <summary>
    /// The flag flips first because the reload reads it to decide whether to upper-case letters.
    /// </summary>
    private void Caps_Click(object sender, RoutedEventArgs e)
    {
        _isCapsLockOn = !_isCapsLockOn;
        UpdateCapsVisual();
        ReloadKeyboardWithCurrentLanguage(); // Перезагружаем раскладку с новым значением CapsLock
    }


    /// <summary>
    /// Re-reads the current language's JSON instead of editing the live buttons, so turning caps
    /// off brings back the file's original case. With caps on, only single-letter keys change, e.g.
    /// "a" becomes "A" while "1" and "Enter" stay as they are.
    /// </summary>
    private void ReloadKeyboardWithCurrentLanguage()
    {
        var layout = LoadKeyboard(_currentCulterInfo.TwoLetterISOLanguageName);

        // Если надо, переформатируем буквы в верхний регистр вручную:
        if (_isCapsLockOn)
        {
            foreach (var row in layout.Rows)
            {
                foreach (var key in row)
                {
                    // Простейший вариант — если клавиша одна буква, делаем заглавной
                    if (key.Key.Length == 1 && char.IsLetter(key.Key[0]))
                    {
                        key.Key = key.Key.ToUpperInvariant();
                    }
                }
            }
        }

        LoadLayout(layout);
    }


    /// <summary>
    /// Light blue marks caps on; otherwise the background is #EEE.
    /// </summary>
    private void UpdateCapsVisual()
    {
        if(_capsLockBtn is not null)
            _capsLockBtn.Background = _isCapsLockOn
            ? System.Windows.Media.Brushes.LightBlue
             : ((System.Windows.Media.Brush)new BrushConverter().ConvertFromString("#EEE"));
    }

    /// <summary>
    /// The style is stored under the MenuItem type in this menu's resources, so it applies
    /// implicitly to the items of this menu only.
    /// </summary>
    private void FillWithStyle(ContextMenu contextMenu)
    {
        // Создаём стиль
        var menuItemStyle = new System.Windows.Style(typeof(MenuItem));

        // Добавляем Setter для изменения размера шрифта
        menuItemStyle.Setters.Add(new Setter(FontSizeProperty, 18.0));
        menuItemStyle.Setters.Add(new Setter(HeightProperty, 60.0));
        menuItemStyle.Setters.Add(new Setter(MinWidthProperty, 100.0));
        menuItemStyle.Setters.Add(new Setter(PaddingProperty, new Thickness(20, 5, 20, 5)));
        menuItemStyle.Setters.Add(new Setter(HorizontalContentAlignmentProperty, HorizontalAlignment.Center));
        menuItemStyle.Setters.Add(new Setter(VerticalContentAlignmentProperty, VerticalAlignment.Center));

        // Добавляем стиль в ResourceDictionary контекстного меню для элементов типа MenuItem
        contextMenu.Resources.Add(typeof(MenuItem), menuItemStyle);
    }
    /// <summary>
    /// Opens the language menu below the button on a normal click, not only on a right click.
    /// </summary>
    private void LocalizationBtn_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button targetButton || targetButton.ContextMenu is null)
            return;

        var contextMenu = targetButton.ContextMenu;
        contextMenu.PlacementTarget = targetButton;
        contextMenu.Placement = System.Windows.Controls.Primitives.PlacementMode.Bottom;

        contextMenu.IsOpen = true;
    }
    /// <summary>
    /// Detaches the language button's handlers, empties its menu, removes it from its parent panel
    /// and clears the field, so the next GetLocalizationBtn starts from null. Returns at once when
    /// there is no button.
    /// </summary>
    private void CleanupLocalizationButton()
    {
        if (_localizationBtn == null)
            return;

        _localizationBtn.Click -= LocalizationBtn_Click;

        if (_localizationBtn.ContextMenu is not null)
        {
            foreach (var item in _localizationBtn.ContextMenu.Items.OfType<MenuItem>())
            {
                item.Click -= LanguageMenuItem_Click;
            }

            _localizationBtn.ContextMenu.Items.Clear();
            _localizationBtn.ContextMenu = null;
        }

        if (_localizationBtn.Parent is Panel parent)
        {
            parent.Children.Remove(_localizationBtn);
        }

        _localizationBtn = null;
    }

    private void FocusToInput()
    {
        TargetTextBox?.Focus();
    }
}
