/*
 * Lets a parent pass a semi-product creation view model to this detail control through one
 * bindable dependency property, which stays null until it is bound.
 */
using TelviDor.WPF.Models.ViewModels;
using Prism.Common;
using System.Windows;
using System.Windows.Controls;

namespace TelviDor.WPF.Controls
{
    public partial class SemiProductCreationDetailControl
    {
        public static readonly DependencyProperty SemiProductCreationViewModelProperty
            = DependencyProperty.Register(nameof(SemiProductCreationViewModel), typeof(SemiProductCreationRepresentationViewModel), typeof(SemiProductCreationDetailControl));

        public SemiProductCreationDetailControl()
        {
            InitializeComponent();
        }

        public SemiProductCreationRepresentationViewModel SemiProductCreationViewModel
        {
            // Bindings and XAML call SetValue directly and skip these accessors, so logic added
            // here would not run for bound values.
            get => (SemiProductCreationRepresentationViewModel)GetValue(SemiProductCreationViewModelProperty);
            set => SetValue(SemiProductCreationViewModelProperty, value);
        }
    }
}
