using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Settings;

/// <summary>General settings screen; loads the stored values when its view model arrives.</summary>
public partial class GeneralSettingsView : UserControl
{
    public GeneralSettingsView()
    {
        InitializeComponent();
    }

    protected override async void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is ViewModels.Settings.GeneralSettingsViewModel vm) await vm.LoadAsync();
    }
}
