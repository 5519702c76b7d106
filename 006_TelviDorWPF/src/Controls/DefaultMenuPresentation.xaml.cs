using System.Windows.Controls;
using Prism.Ioc;
using Xceed.Wpf.Toolkit.Core.Utilities;
using System.Windows;

namespace TelviDor.WPF.Controls;

/// <summary>
///     Логика взаимодействия для DefaultMenuPresentation.xaml
/// </summary>
public partial class DefaultMenuPresentation : UserControl
{
    public DefaultMenuPresentation()
    {
        InitializeComponent();
    }

    /// <summary>
    /// A new category replaces the product list, so the product view is moved back to the top
    /// instead of keeping the old offset.
    /// </summary>
    private void CategoriesListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        var scrollViewer = VisualTreeHelperEx.FindDescendantByType<ScrollViewer>(ProductsListBox);
        scrollViewer?.ScrollToTop();
    }

    private void UpClick(object sender, RoutedEventArgs e)
    {
        var scrollViewer = VisualTreeHelperEx.FindDescendantByType<ScrollViewer>(ProductsListBox);
        if (scrollViewer == null) return;

        // Получаем размер одного элемента в ItemsControl
        var itemOffset = GetItemOffset(ProductsListBox);
        // Scrolling moves by one item height; ScrollViewer clamps a negative offset to zero.
        scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset - itemOffset);
    }

    private void DownClick(object sender, RoutedEventArgs e)
    {
        var scrollViewer = VisualTreeHelperEx.FindDescendantByType<ScrollViewer>(ProductsListBox);
        if (scrollViewer == null) return;

        // Получаем размер одного элемента в ItemsControl
        var itemOffset = GetItemOffset(ProductsListBox);
        scrollViewer.ScrollToVerticalOffset(scrollViewer.VerticalOffset + itemOffset);
    }

    /// <summary>
    /// Returns 0 when the list is empty or the first container is not a FrameworkElement or is not
    /// realized. In that case the up and down buttons do nothing.
    /// </summary>
    private double GetItemOffset(ItemsControl itemsControl)
    {
        if (itemsControl.Items == null || itemsControl.Items.Count == 0) return 0;

        // Получите первый контейнер (ContentPresenter в ItemsControl)
        var container = itemsControl.ItemContainerGenerator.ContainerFromIndex(0) as FrameworkElement;
        if (container == null) return 0;

        // Получите высоту элемента, измерив контейнер
        container.Measure(new Size(double.PositiveInfinity, double.PositiveInfinity));
        return container.DesiredSize.Height;
    }

    /// <summary>
    /// Clears the search box and returns focus to it, so the cashier can type a new query straight
    /// away.
    /// </summary>
    private void Button_Click(object sender, RoutedEventArgs e)
    {
        if (Search != null)
        {
            Search.Text = string.Empty;
            Search.Focus();
        }
    }
}
