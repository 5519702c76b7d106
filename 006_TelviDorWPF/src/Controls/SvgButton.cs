/*
 * Defines a Button subclass with three styleable properties: a vector geometry, the brush that
 * fills it and a view box height. It also points WPF at a default style keyed to its own type, so
 * that a theme template can draw the geometry.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TelviDor.WPF.Controls
{
    public class SvgButton : Button
    {
        public static readonly DependencyProperty ViewBoxHeightProperty;
        public static readonly DependencyProperty PathProperty;
        public static readonly DependencyProperty PathFillProperty;

        static SvgButton()
        {
            // The default must be a double literal. An int 20 would not match the registered
            // double type, registration would throw, and the type would fail to initialize.
            ViewBoxHeightProperty = DependencyProperty.Register(nameof(ViewBoxHeight), typeof(double), typeof(SvgButton), new PropertyMetadata(20d));
            PathProperty = DependencyProperty.Register(nameof(Path), typeof(Geometry), typeof(SvgButton), new PropertyMetadata(null));
            PathFillProperty =
                DependencyProperty.Register(nameof(PathFill), typeof(Brush), typeof(SvgButton), new PropertyMetadata(Brushes.Black));

            // Without this override the control keeps Button's default style, and Path and
            // PathFill would have no template to show them.
            DefaultStyleKeyProperty.OverrideMetadata(typeof(SvgButton), new FrameworkPropertyMetadata(typeof(SvgButton)));
        }

        public double ViewBoxHeight
        {
            get => (double)GetValue(ViewBoxHeightProperty);
            set => SetValue(ViewBoxHeightProperty, value);
        }

        public Geometry Path
        {
            get => (Geometry)GetValue(PathProperty);
            set => SetValue(PathProperty, value);
        }
        public Brush PathFill
        {
            get => (Brush)GetValue(PathFillProperty);
            set => SetValue(PathFillProperty, value);
        }
    }
}
