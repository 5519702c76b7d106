/*
 * Code-behind for an order-complete view that slides and fades in from the right once loaded, and
 * slides and fades out to the left when the close handler runs.
 */
using TelviDor.WPF.Animations;
    using TelviDor.WPF.ViewModels;
    using System.Threading.Tasks;
    using System.Windows;

namespace TelviDor.WPF.Views;

public partial class CallCenterOrderCompleteView
{
    public CompleteOrderViewModelBase ViewModel { get; set; }

    /// <summary>
    /// Duration in seconds, shared by the in and out animations.
    /// </summary>
    public float SlideSeconds { get; set; } = 0.8f;

    public CallCenterOrderCompleteView()
    {
        InitializeComponent();
        Loaded += CompleteOrderView_Loaded;
    }


    private async void CompleteOrderView_Loaded(object sender, RoutedEventArgs e)
    {
        await AnimateIn();
        // Assigned only after the slide-in finishes, so ViewModel stays null while the animation
        // runs.
        ViewModel = DataContext as CompleteOrderViewModelBase;
    }

    public async Task AnimateIn()
    {
        await PageAnimations.SlideAndFadeInFromRight(this, SlideSeconds);
    }

    private async void CloseCommand(object sender, RoutedEventArgs e)
    {
        await AnimateOut();
    }

    public async Task AnimateOut()
    {
        await PageAnimations.SlideAndFadeOutToLeft(this, SlideSeconds);
    }

    private void MaskedTextBox_GotFocus(object sender, RoutedEventArgs e)
    {
    }
}
