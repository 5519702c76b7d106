/*
 * Gives a control three brushes that switch together between an active and an inactive look. Two
 * colors come from the application resources "MediumGreen" and "UltraDarkGreen", and the third is
 * plain white. Until SetActive is first called, only TextColor is set, and ControlBackground and
 * PathFill are null.
 */
using TelviDor.WPF.ViewModels;
using System.Windows.Media;

namespace TelviDor.WPF.Models.Infrastructure
{
    public class ControlTextAndPathStyle : ViewModelBase
    {
        private bool _isActive;
        public ControlTextAndPathStyle()
        {
            // The resource's string form is parsed back into a brush. If a key is missing, the
            // lookup yields null and ToString throws during construction.
            _mediumGreen = (SolidColorBrush)new BrushConverter().ConvertFrom(
                    System.Windows.Application.Current.Resources["MediumGreen"].ToString());
            _ultraDarkGreen = (SolidColorBrush)new BrushConverter().ConvertFrom(
                    System.Windows.Application.Current.Resources["UltraDarkGreen"].ToString());
            _white = new SolidColorBrush(Colors.White);
            TextColor = _white;
        }

        private SolidColorBrush _mediumGreen;
        private SolidColorBrush _ultraDarkGreen;
        private SolidColorBrush _white;
        public SolidColorBrush ControlBackground { get; set; }
        public SolidColorBrush TextColor { get; set; }
        public SolidColorBrush PathFill { get; set; }
        public bool ShowShape { get; set; }

        public void SetActive(bool isActive)
        {
            _isActive = isActive;
            // Active makes the background, path and text all medium green. Inactive gives a dark
            // green background with white path and text.
            ControlBackground = _isActive ? _mediumGreen : _ultraDarkGreen;
            PathFill = _isActive ? _mediumGreen : _white;
            TextColor = _isActive ? _mediumGreen : _white;
            ShowShape = _isActive;
            // The properties are plain auto-properties, so these explicit calls are the only way
            // bindings learn that the colors changed.
            OnPropertyChanged(nameof(ControlBackground));
            OnPropertyChanged(nameof(TextColor));
            OnPropertyChanged(nameof(PathFill));
            OnPropertyChanged(nameof(ShowShape));
        }
    }
}
