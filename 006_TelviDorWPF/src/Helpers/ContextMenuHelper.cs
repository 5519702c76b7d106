/*
 * Lets a ContextMenu use the DataContext of the UserControl it is opened over. Setting the
 * attached flag wires static Opened and Closed handlers. Opened saves the menu's current
 * DataContext in a private attached property and replaces it. Closed puts the saved value back and
 * clears the property, so a restore only follows a swap that actually happened.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelviDor.WPF.Helpers
{
    /// <summary>
    /// Attached-property helper:
    /// при установке BindToUserControlDataContext="True" к ContextMenu
    /// DataContext контекстного меню будет подставлен из parent UserControl
    /// во время открытия меню, а по закрытии восстановлен.
    /// </summary>
    public static class ContextMenuHelper
    {
        /// <summary>
        /// The default is false, and the change callback fires only when the value really changes,
        /// so setting true twice does not subscribe the handlers twice.
        /// </summary>
        public static readonly DependencyProperty BindToUserControlDataContextProperty =
            DependencyProperty.RegisterAttached(
                "BindToUserControlDataContext",
                typeof(bool),
                typeof(ContextMenuHelper),
                new PropertyMetadata(false, OnBindToUserControlDataContextChanged));

        // store previous datacontext while menu is open so we can restore it
        private static readonly DependencyProperty PreviousDataContextProperty =
            DependencyProperty.RegisterAttached(
                "PreviousDataContext",
                typeof(object),
                typeof(ContextMenuHelper),
                new PropertyMetadata(null));

        public static void SetBindToUserControlDataContext(DependencyObject element, bool value)
        {
            element.SetValue(BindToUserControlDataContextProperty, value);
        }

        public static bool GetBindToUserControlDataContext(DependencyObject element)
        {
            return (bool)element.GetValue(BindToUserControlDataContextProperty);
        }

        private static void OnBindToUserControlDataContextChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // On any element other than a ContextMenu, the flag is stored but has no effect.
            if (d is ContextMenu menu)
            {
                // attach/detach event handlers
                if ((bool)e.NewValue)
                {
                    menu.Opened += Ctx_Opened;
                    menu.Closed += Ctx_Closed;
                }
                else
                {
                    menu.Opened -= Ctx_Opened;
                    menu.Closed -= Ctx_Closed;
                }
            }
        }

        private static void Ctx_Opened(object sender, RoutedEventArgs e)
        {
            if (sender is ContextMenu menu)
            {
                // parent may be PlacementTarget or the menu's visual parent after open
                DependencyObject parent = menu.PlacementTarget;

                // A menu opened without a placement target keeps its own DataContext and saves
                // nothing, so the matching Closed call changes nothing either.
                if (parent == null)
                    return;

                // find the parent UserControl
                var uc = FindAncestor<UserControl>(parent);
                // When no UserControl lies above the target, the menu is left as it was.
                if (uc != null)
                {
                    // save current datacontext and set the UserControl.DataContext
                    menu.SetValue(PreviousDataContextProperty, menu.DataContext);
                    menu.DataContext = uc.DataContext;
                }
            }
        }

        private static void Ctx_Closed(object sender, RoutedEventArgs e)
        {
            if (sender is ContextMenu menu)
            {
                // ReadLocalValue tells "nothing saved" apart from a saved null, so a previous
                // DataContext that was null is still restored.
                if (menu.ReadLocalValue(PreviousDataContextProperty) != DependencyProperty.UnsetValue)
                {
                    object prev = menu.GetValue(PreviousDataContextProperty);
                    menu.DataContext = prev;
                    // Clearing the property stops a later Closed event from restoring a value
                    // saved during an earlier opening.
                    menu.ClearValue(PreviousDataContextProperty);
                }
            }
        }

        /// <summary>
        /// The walk starts at start itself, so start is returned when it is already a T. Each step
        /// prefers the logical parent and falls back to the visual parent, and null is returned
        /// once neither exists.
        /// </summary>
        private static T FindAncestor<T>(DependencyObject start) where T : DependencyObject
        {
            DependencyObject current = start;
            while (current != null)
            {
                if (current is T tyo)
                    return tyo;

                // try logical first, then visual
                DependencyObject parent = LogicalTreeHelper.GetParent(current) ?? VisualTreeHelper.GetParent(current);
                current = parent;
            }
            return null;
        }
    }
}
