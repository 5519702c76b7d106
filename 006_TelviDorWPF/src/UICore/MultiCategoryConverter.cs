/*
 * Decides whether a category item in a multi-level category list is shown, from three bound
 * values: the item itself, a top-level selection (values[1]) and an optional second-level
 * selection (values[2]). With no top-level selection, only root categories (ParentId 0) are
 * visible. Otherwise the visible items are the selection itself, every root, its direct children
 * and, if a second-level selection exists, that selection's children.
 */
using TelviDor.WPF.Models.ViewModels;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace TelviDor.WPF.UICore
{
    public class MultiCategoryConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (values == null)
            {
                return Visibility.Collapsed;
            }
            // In the XAML designer every item is collapsed.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
                return Visibility.Collapsed;

            // The `as` casts turn values of any other type into null.
            var category = values[0] as MultiCategoryViewModel;
            var grandparent = values[1] as MultiCategoryViewModel;
            var parent = values[2] as MultiCategoryViewModel;

            if (grandparent == null)
            {
                if (category.ParentId == 0)
                    return Visibility.Visible;
                else
                    return Visibility.Collapsed;
            }
            else
            {
                // Example: a grandparent with id 5 shows itself and each category with ParentId 5,
                // and a parent with id 9 also shows categories with ParentId 9.
                if (category.CategoryId == grandparent.CategoryId)
                    return Visibility.Visible;
                else if (category.ParentId == 0)
                    return Visibility.Visible;
                else if (category.ParentId == grandparent.CategoryId)
                    return Visibility.Visible;
                else if (parent != null) //if not only be visible with top parent and childrens but also other parents
                {
                    if (category.ParentId == parent.CategoryId)
                        return Visibility.Visible;
                    else return Visibility.Collapsed;
                }
                else
                    return Visibility.Collapsed;
            }
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            // Only one-way bindings are supported.
            throw new NotImplementedException();
        }
    }
}
