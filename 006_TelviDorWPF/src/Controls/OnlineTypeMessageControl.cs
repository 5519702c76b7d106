/*
 * A lookless control that carries a Message string for its template, defaulting to
 * OnlineDefaltMessage when nothing is set. The constructor centres the content alignment both
 * ways, which a template can pick up through HorizontalContentAlignment and
 * VerticalContentAlignment.
 */
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Controls
{
    public class OnlineTypeMessageControl : Control
    {
        public const string OnlineDefaltMessage = "Данный раздел не доступен";
        public static readonly DependencyProperty MessageProperty =
          DependencyProperty.Register("Message", typeof(string),
          typeof(OnlineTypeMessageControl), new PropertyMetadata(OnlineDefaltMessage));
        public string Message
        {
            get => (string)GetValue(MessageProperty);
            set => SetValue(MessageProperty, value);
        }

        public OnlineTypeMessageControl()
        {
            HorizontalContentAlignment = HorizontalAlignment.Center;
            VerticalContentAlignment = VerticalAlignment.Center;
        }
    }
}
