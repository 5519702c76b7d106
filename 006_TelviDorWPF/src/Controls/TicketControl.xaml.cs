/*
 * Holds a splitting-ticket view model and six commands as dependency properties so that a parent
 * view can bind them in. The code-behind only stores and returns these values and never executes a
 * command itself. Registration without metadata leaves all seven properties null until a binding
 * or setter supplies them, so any command that is never bound stays null.
 */
using TelviDor.WPF.Models.ViewModels;
using System.Windows;
using System.Windows.Input;

namespace TelviDor.WPF.Controls
{
    /// <summary>
    /// Interaction logic for TicketControl.xaml
    /// </summary>
    public partial class TicketControl
    {
        /// <summary>
        /// The owner type TicketControl scopes the name, so another control may register its own
        /// SplittingTicket without a clash. Registering the same name twice on this owner would
        /// throw.
        /// </summary>
        public static readonly DependencyProperty SplittingTicketProperty
            = DependencyProperty.Register(nameof(SplittingTicket), typeof(SplittingTicketViewModel), typeof(TicketControl));
        public static readonly DependencyProperty RemoveCountCommandProperty
            = DependencyProperty.Register(nameof(RemoveCountCommand), typeof(ICommand), typeof(TicketControl));
        public static readonly DependencyProperty AddCountCommandProperty
            = DependencyProperty.Register(nameof(AddCountCommand), typeof(ICommand), typeof(TicketControl));
        public static readonly DependencyProperty AddNewTicketCommandProperty
            = DependencyProperty.Register(nameof(AddNewTicketCommand), typeof(ICommand), typeof(TicketControl));
        public static readonly DependencyProperty PrintTicketCommandProperty
            = DependencyProperty.Register(nameof(PrintTicketCommand), typeof(ICommand), typeof(TicketControl));
        public static readonly DependencyProperty RemoveTicketCommandProperty
            = DependencyProperty.Register(nameof(RemoveTicketCommand), typeof(ICommand), typeof(TicketControl));
        public static readonly DependencyProperty MoveCommandProperty
            = DependencyProperty.Register(nameof(MoveCommand), typeof(ICommand), typeof(TicketControl));

        /// <summary>
        /// InitializeComponent loads the control's markup, so elements declared there exist only
        /// after this call returns.
        /// </summary>
        public TicketControl()
        {
            InitializeComponent();
        }

        public SplittingTicketViewModel SplittingTicket
        {
            // The direct cast cannot meet a value of the wrong type, because SetValue already
            // rejects values that do not match the registered type.
            get => (SplittingTicketViewModel)GetValue(SplittingTicketProperty);
            set => SetValue(SplittingTicketProperty, value);
        }

        public ICommand RemoveCountCommand
        {
            get => (ICommand)GetValue(RemoveCountCommandProperty);
            set => SetValue(RemoveCountCommandProperty, value);
        }

        public ICommand AddCountCommand
        {
            get => (ICommand)GetValue(AddCountCommandProperty);
            set => SetValue(AddCountCommandProperty, value);
        }

        public ICommand AddNewTicketCommand
        {
            get => (ICommand)GetValue(AddNewTicketCommandProperty);
            set => SetValue(AddNewTicketCommandProperty, value);
        }

        public ICommand PrintTicketCommand
        {
            get => (ICommand)GetValue(PrintTicketCommandProperty);
            set => SetValue(PrintTicketCommandProperty, value);
        }

        public ICommand RemoveTicketCommand
        {
            get => (ICommand)GetValue(RemoveTicketCommandProperty);
            set => SetValue(RemoveTicketCommandProperty, value);
        }

        /// <summary>
        /// Like the other command properties this is a plain ICommand slot, and what it does
        /// depends entirely on the command the parent binds.
        /// </summary>
        public ICommand MoveCommand
        {
            get => (ICommand)GetValue(MoveCommandProperty);
            set => SetValue(MoveCommandProperty, value);
        }
    }
}
