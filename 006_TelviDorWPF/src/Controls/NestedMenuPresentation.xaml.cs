/*
 * Handles scrolling and search reset for a view with a category list and a product list. Four
 * button handlers pass a direction and a list to one helper, which moves that list's ScrollViewer
 * by the height of its first realized, visible item. Changing the category selection sends the
 * product list back to the top.
 */
using System.Windows.Controls;
using Prism.Ioc;
using Xceed.Wpf.Toolkit.Core.Utilities;
using System.Windows;

namespace TelviDor.WPF.Controls;

/// <summary>
///     Логика взаимодействия для NestedMenuPresentation.xaml
/// </summary>
public partial class NestedMenuPresentation : UserControl
{
    public NestedMenuPresentation()
    {
        InitializeComponent();
    }

    private void CategoriesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var scrollViewer = VisualTreeHelperEx.FindDescendantByType<ScrollViewer>(ProductItemsControl);
        scrollViewer?.ScrollToTop();
    }

    private void UpCategoryClick(object sender, RoutedEventArgs e)
    {
        ScrollItemsControl(-1, CategoriesListBox);
    }

    private void DownCategoryClick(object sender, RoutedEventArgs e)
    {
        ScrollItemsControl(1, CategoriesListBox);
    }

    private void UpProductClick(object sender, RoutedEventArgs e)
    {
        ScrollItemsControl(-1, ProductItemsControl);
    }

    private void DownProductClick(object sender, RoutedEventArgs e)
    {
        ScrollItemsControl(1, ProductItemsControl);
    }

    private void ScrollItemsControl(int direction, ItemsControl itemsControl)
    {
        var scrollViewer = VisualTreeHelperEx.FindDescendantByType<ScrollViewer>(itemsControl);
        if (scrollViewer == null) return;

        var generator = (ItemContainerGenerator)itemsControl.ItemContainerGenerator;

        // Перебираем видимые элементы для определения их высоты
        for (int i = 0; i < itemsControl.Items.Count; i++)
        {
            // Only realized items have containers, so other entries are skipped; if no container
            // is visible, the method returns without scrolling.
            if (generator.ContainerFromIndex(i) is FrameworkElement container && container.IsVisible)
            {
                // Measuring with unlimited space gives the item's natural height; for example, a
                // 60-pixel item with direction -1 moves the offset from 180 to 120.
                container.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
                var itemHeight = container.DesiredSize.Height;

                scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + (direction * itemHeight));

                return; // Останавливаемся после обработки первого элемента
            }
        }
    }

    private void Button_Click(object sender, RoutedEventArgs e)
    {
        // A null Search is skipped; otherwise the text is cleared and focus returns to Search so
        // typing can start again at once.
        if (Search != null)
        {
            Search.Text = string.Empty;
            Search.Focus();
        }
    }
}
