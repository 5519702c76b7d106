/*
 * Code-behind for a WPF map control: the constructor loads the XAML, and one handler passes the
 * suggestion picked in a ModernWpf AutoSuggestBox to the MapViewModel in DataContext.
 */
using TelviDor.Domain.Common.Models;
using TelviDor.Domain.Tenants;
using TelviDor.WPF.ViewModels;
using ModernWpf.Controls;
using Microsoft.Extensions.Logging;
using System.Windows;
using System.Windows.Controls;
using TelviDor.WPF.Services;
using Prism.Services.Dialogs;

namespace TelviDor.WPF.Views;

public partial class MapView : UserControl
{
    public MapView()
    {
        InitializeComponent();
    }


    /// <summary>
    /// Handles the suggestion-chosen event; expects DataContext to be a MapViewModel, and stores
    /// null when the chosen item is not a SuggestItem.
    /// </summary>
    private void SearchBox_SuggestionChosen(AutoSuggestBox sender, AutoSuggestBoxSuggestionChosenEventArgs args)
    {
        (DataContext as MapViewModel).SelectedSuggestion = args.SelectedItem as SuggestItem;
    }
}
