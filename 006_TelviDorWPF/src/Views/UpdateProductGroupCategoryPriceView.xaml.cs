/*
 * WPF user control code-behind; its constructor only loads the XAML markup.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views
{
    public partial class UpdateProductGroupCategoryPriceView : UserControl
    {
        public UpdateProductGroupCategoryPriceView()
        {
            InitializeComponent();
        }
    }
}
