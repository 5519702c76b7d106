/*
 * Marks one button at a time as selected in a settings layout by showing a Rectangle inside the
 * clicked button and hiding the Rectangle in the button clicked before it.
 */
using TelviDor.WPF.Controls;
    using TelviDor.WPF.ViewModels;
    using TelviDor.WPF.WindowComponent;
    using System.Linq;
    using System.Windows;
    using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for ApplicationSettingLayoutView.xaml
    /// </summary>
    public partial class ApplicationSettingLayoutView : UserControl
    {
        /// <summary>
        /// The last clicked button. It is null until the first click and is used to hide that
        /// button's marker.
        /// </summary>
        private Button? _lastSelectedBtn;
        public ApplicationSettingLayoutView()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if (_lastSelectedBtn != null)
            {
                (_lastSelectedBtn.Content as StackPanel).Children.OfType<System.Windows.Shapes.Rectangle>().FirstOrDefault().Visibility = Visibility.Hidden;
            }

            var button = sender as Button;
            (button.Content as StackPanel).Children.OfType<System.Windows.Shapes.Rectangle>().FirstOrDefault().Visibility = Visibility.Visible;
            _lastSelectedBtn = button;
        }
    }
}
