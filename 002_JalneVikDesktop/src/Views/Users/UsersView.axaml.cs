using Avalonia.Controls;

namespace JalneVik.Desktop.Views.Users;

/// <summary>Users screen; loads the users list when its view model arrives.</summary>
public partial class UsersView : UserControl
{
    public UsersView()
    {
        InitializeComponent();
    }

    protected override async void OnDataContextChanged(EventArgs e)
    {
        base.OnDataContextChanged(e);
        if (DataContext is ViewModels.Users.UsersViewModel vm)
        {
            await vm.LoadAsync();
            await vm.LoadPreferencesAsync();
        }
    }
}
