/*
 * Code-behind for a WPF user control; the constructor loads its XAML and adds no further
 * behaviour.
 */
using TelviDor.WPF.Extentions;
using TelviDor.WPF.Resources.CustomCommand;
using ModernWpf.Controls;
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Interaction logic for SelectCourierView.xaml
    /// </summary>
    public partial class SelectCourierView : UserControl
    {
        public SelectCourierView()
        {
            // Loads the markup before anything uses the control.
            InitializeComponent();
        }
    }
}
