/*
 * Holds a semi-product creation view model and two commands as dependency properties, so that a
 * parent view can bind them onto one instance of this control. The code-behind only stores and
 * returns these values and never runs either command. None of the three properties has a default,
 * so each reads null until a binding or setter supplies it.
 */
using TelviDor.WPF.Models.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace TelviDor.WPF.Controls
{
    public partial class SemiProductCreationControl
    {
        public static readonly DependencyProperty SemiProductCreationViewModelProperty
            = DependencyProperty.Register(nameof(SemiProductCreationViewModel), typeof(SemiProductCreationRepresentationViewModel), typeof(SemiProductCreationControl));
        public static readonly DependencyProperty RemoveCommandProperty
            = DependencyProperty.Register(nameof(RemoveCommand), typeof(ICommand), typeof(SemiProductCreationControl));
        public static readonly DependencyProperty LoadIngredientsCommandProperty
            = DependencyProperty.Register(nameof(LoadIngredientsCommand), typeof(ICommand), typeof(SemiProductCreationControl));

        public SemiProductCreationControl()
        {
            InitializeComponent();
        }

        public SemiProductCreationRepresentationViewModel SemiProductCreationViewModel
        {
            // A cast of null succeeds, so an unbound property returns null here instead of
            // throwing.
            get => (SemiProductCreationRepresentationViewModel)GetValue(SemiProductCreationViewModelProperty);
            set => SetValue(SemiProductCreationViewModelProperty, value);
        }

        public ICommand RemoveCommand
        {
            get => (ICommand)GetValue(RemoveCommandProperty);
            set => SetValue(RemoveCommandProperty, value);
        }

        public ICommand LoadIngredientsCommand
        {
            get => (ICommand)GetValue(LoadIngredientsCommandProperty);
            set => SetValue(LoadIngredientsCommandProperty, value);
        }
    }
}
