/*
 * Marks one button at a time as selected by showing a Rectangle inside it and hiding the Rectangle
 * in the previously clicked button.
 */
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для ItemsLayoutView.xaml
    /// </summary>
    public partial class ItemsLayoutView : UserControl
    {
        /// <summary>
        /// Holds the previously clicked button; it is null until the first click, so nothing is
        /// hidden then.
        /// </summary>
        private Button _lastSelectedBtn;
        public ItemsLayoutView()
        {
            this.InitializeComponent();
           
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            if(_lastSelectedBtn != null)
            {
                (_lastSelectedBtn.Content as StackPanel).Children.OfType<Rectangle>().FirstOrDefault().Visibility = Visibility.Hidden;
            }

            // Assumes each button's Content is a StackPanel that holds a Rectangle.
            var selecterBtn = sender as Button;

            (selecterBtn.Content as StackPanel).Children.OfType<Rectangle>().FirstOrDefault().Visibility = Visibility.Visible;

            _lastSelectedBtn = selecterBtn;
        }
    }
}
