/*
 * Defines a hall-scheme element that stores its position, size, text, colors and z-order and
 * notifies bound UI of changes. Every mutable property, except the plain auto-properties, writes
 * through SetProperty, which compares the old and new value, stores it and raises PropertyChanged
 * with the caller's property name. A few setters adjust the value first: position ignores tiny
 * moves, and size and font size replace values that are too small.
 */
using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Windows.Media;

namespace Evnovik.HallScheme
{
    /// <summary>
    /// Implements INotifyPropertyChanged so that WPF bindings refresh when a property is assigned a
    /// different value.
    /// </summary>
    public class CustomElement : System.ComponentModel.INotifyPropertyChanged
    {

        /// <summary>
        /// Each new instance gets a fresh Guid; because the setter is public, an assigned value
        /// replaces it.
        /// </summary>
        public Guid UniqueId { get; set; } = Guid.NewGuid(); // Карттадан өзгөчө ID

        public int Id { get; set; }

        double _x;
        double _y;
        int _fontSize;
        int _cornerRadius;
        int _cornerThickness;
        Color _borderColor;
        bool _isBusy;
        bool _hasOrder;
        Color _foregroundColor;
        Color _backgroundColor;
        double _rotation;
        string _content;
        int _zIndex;
        bool _isSelected;

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        // === Свойства ===
        public double X
        {
            get => _x;
            set
            {
                // Moves smaller than 0.001 are dropped without raising an event. For example, 10.0
                // to 10.0005 keeps 10.0. The comparison is against the stored value, so repeated
                // tiny steps never add up.
                if (Math.Abs(_x - value) < 0.001)
                {
                    return;
                }
                SetProperty(ref _x, value);
            }
        }
        public double Y
        {
            get => _y;
            set
            {
                if (Math.Abs(_y - value) < 0.001)
                {
                    return;
                }
                SetProperty(ref _y, value);
            }
        }   // координаты для абсолютного позиционирования

        /// <summary>
        /// Both dimensions start at 60, which is also the lowest value the setters accept.
        /// </summary>
        double _width = 60;
        double _height = 60;

        public double Width
        {
            get => _width;
            set
            {
                // Any value at or below 60 is stored as 60. For example, 45 becomes 60 while 60.5
                // stays 60.5. NaN fails the comparison, so it is stored unchanged.
                SetProperty(ref _width, value <= 60.0 ? 60.0 : value);
            }
        }
        public double Height
        {
            get => _height;
            set
            {
                SetProperty(ref _height, value <= 60.0 ? 60.0 : value);
            }
        }

        public int FontSize
        {
            get => _fontSize;
            set
            {
                // Zero or negative sizes become 10. Until this setter runs, the field still holds
                // 0.
                SetProperty(ref _fontSize, value <= 0 ? 10 : value);
            }
        }
        public int CornerRadius
        {
            get => _cornerRadius;
            set
            {
                SetProperty(ref _cornerRadius, value);
            }
        }

        public int BorderThickness
        {
            get => _cornerThickness;
            set
            {
                SetProperty(ref _cornerThickness, value);
            }
        }
        public Color BorderBrush
        {
            get => _borderColor;
            set
            {
                SetProperty(ref _borderColor, value);
            }
        }
        public bool IsBusy
        {
            get => _isBusy;
            set
            {
                SetProperty(ref _isBusy, value);
            }
        }
        public bool HasOrder
        {
            get => _hasOrder;
            set
            {
                SetProperty(ref _hasOrder, value);
            }
        }
        public Color ForegroundColor
        {
            get => _foregroundColor;
            set
            {
                SetProperty(ref _foregroundColor, value);
            }
        }
        public Color BackgroundColor
        {
            get => _backgroundColor;
            set
            {
                SetProperty(ref _backgroundColor, value);
            }
        }
        public double Rotation
        {
            get => _rotation;
            set
            {
                SetProperty(ref _rotation, value);
            }
        }

        /// <summary>
        /// CanvasWidth, CanvasHeight, Id, Type and TableId are auto-properties and raise no
        /// PropertyChanged, so bound views do not see changes to them.
        /// </summary>
        public double CanvasWidth { get; set; }  // размеры Canvas для удобства дизайна
        public double CanvasHeight { get; set; }

        public ElementType Type { get; set; }

        public string Content
        {
            get => _content;
            set
            {
                SetProperty(ref _content, value);
            }
        }    // текст, номер стола или ссылка на картинку

        public int ZIndex
        {
            get => _zIndex;
            set
            {
                SetProperty(ref _zIndex, value);
            }
        }      // порядок отображения (выше - поверх других)

        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                SetProperty(ref _isSelected, value);
            }
        } // для UI, выделен ли элемент

        public int? TableId { get; set; }             // ссылка на Table из Models, если это стол

        /// <summary>
        /// These are separate values from ForegroundColor, BackgroundColor and BorderBrush. They
        /// default to Purple, except the first, which is White, and nothing in this class switches
        /// between the two sets.
        /// </summary>
        Color _busyforegroundColor = System.Windows.Media.Colors.White;
        Color _busybackgroundColor = System.Windows.Media.Colors.Purple;
        Color _busyBorderBrushColor = System.Windows.Media.Colors.Purple;
        Color _hasOrderBackgroundColor = System.Windows.Media.Colors.Purple;
        Color _hasOrderforegroundColor = System.Windows.Media.Colors.Purple;
        Color _hasOrderBorderBrushColor = System.Windows.Media.Colors.Purple;
        public Color BusyForegroundColor
        {
            get => _busyforegroundColor;
            set
            {
                SetProperty(ref _busyforegroundColor, value);
            }
        }

        public Color BusyBackgroundColor
        {
            get => _busybackgroundColor;
            set
            {
                SetProperty(ref _busybackgroundColor, value);
            }
        }

        public Color BusyBorderBrushColor
        {
            get => _busyBorderBrushColor;
            set
            {
                SetProperty(ref _busyBorderBrushColor, value);
            }
        }

        public Color HasOrderBackgroundColor
        {
            get => _hasOrderBackgroundColor;
            set
            {
                SetProperty(ref _hasOrderBackgroundColor, value);
            }
        }

        public Color HasOrderForegroundColor
        {
            get => _hasOrderforegroundColor;
            set
            {
                SetProperty(ref _hasOrderforegroundColor, value);
            }
        }

        public Color HasOrderBorderBrushColor
        {
            get => _hasOrderBorderBrushColor;
            set
            {
                SetProperty(ref _hasOrderBorderBrushColor, value);
            }
        }

        public bool SetProperty<T>(ref T storage, T value, Action onChange = null, [CallerMemberName] string prop = "")
        {

            // Uses the type's default equality. For Color this compares the channel values, so
            // assigning an equal color returns false and raises no event.
            if (EqualityComparer<T>.Default.Equals(storage, value)) return false;
            storage = value;
            // The event fires before the optional callback runs. When called from a setter, prop
            // is filled by CallerMemberName with that property's name, for example "Width".
            OnPropertyChanged(prop);

            onChange?.Invoke();
            return true;

        }
        protected void OnPropertyChanged(string propertyName = null)
        {
            // Calling this with no argument passes a null name, which WPF treats as a signal that
            // all properties changed.
            PropertyChanged?.Invoke(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));

        }
        /// <summary>
        /// Checks min before max, so when min exceeds max, values below min return min. For
        /// example, Clamp(5, 10, 20) gives 10, Clamp(25, 10, 20) gives 20, and Clamp(15, 20, 10)
        /// gives 20.
        /// </summary>
        public static T Clamp<T>(T val, T min, T max) where T : IComparable<T>
        {
            if (val.CompareTo(min) < 0) return min;
            if (val.CompareTo(max) > 0) return max;
            return val;
        }

    }
}
