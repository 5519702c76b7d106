/*
 * Animates the delivery order completion view: it slides and fades in from the right when loaded
 * and out to the left when the close handler fires, each direction taking SlideSeconds.
 */
using TelviDor.Domain.Models;
using System;
using System.Threading.Tasks;
using System.Windows.Controls;
using TelviDor.WPF.Animations;

namespace TelviDor.WPF.Views
{
    /// <summary>
    /// Логика взаимодействия для DeliverOrderCompleteView.xaml
    /// </summary>
    public partial class DeliverOrderCompleteView 
    {
        public float SlideSeconds { get; set; } = .8f;

        
        public DeliverOrderCompleteView()
        {
           InitializeComponent();

            // Loaded can fire again when the view is re-added to the visual tree, and the entry
            // animation then plays again.
            Loaded += CompleteOrderView_Loaded;
        }

        private async void CompleteOrderView_Loaded(object sender, System.Windows.RoutedEventArgs e)
        {
            await AnimateIn();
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
