/*
 * Code-behind whose constructor only loads this control's XAML-declared layout.
 */
using System.Windows.Controls;

namespace TelviDor.WPF.Views;

public partial class EditSmsTemplateDialogView : UserControl
{
    public EditSmsTemplateDialogView()
    {
        InitializeComponent();
    }
}
