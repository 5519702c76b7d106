/*
 * Animates the table order completion view in from the right on load and out to the left on close,
 * and after entry keeps its data context as a typed view model.
 */
using TelviDor.Domain.Models;
using TelviDor.WPF.ViewModels;
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using TelviDor.WPF.Animations;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для TableOrderCompleteView.xaml
    /// </summary>
    public partial class TableOrderCompleteView 
    {
        public float SlideSeconds { get; set; } = .8f;

        public CompleteOrderViewModelBase ViewModel { get; set; }

        public TableOrderCompleteView()
        {
           InitializeComponent();

            Loaded += CompleteOrderView_Loaded;
        }

        private async void CompleteOrderView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            await AnimateIn();
            // Set only after the entry animation ends, so ViewModel is null until then, and it
            // also stays null if the DataContext is not a CompleteOrderViewModelBase.
            this.ViewModel = this.DataContext as CompleteOrderViewModelBase;
        }

        public async Task AnimateIn()
        {
            await PageAnimations.SlideAndFadeInFromRight(this, SlideSeconds);
        }

        private async void CloseCommand(object sender, System.Windows.RoutedEventArgs e)
        {
            await AnimateOut();
        }

        public async Task AnimateOut()
        {
            await PageAnimations.SlideAndFadeOutToLeft(this, SlideSeconds);
        }


    }
}
