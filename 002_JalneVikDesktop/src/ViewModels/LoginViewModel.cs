/*
 * Lists the active users with the first one chosen, then logs the chosen user in with the typed
 * password. LoggedIn is raised only when the login returns a user.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using Serilog;

namespace JalneVik.Desktop.ViewModels;

/// <summary>
/// The login screen: pick an active user, give the password, log in through IAuthService.
/// </summary>
public partial class LoginViewModel : ViewModelBase
{
    private readonly IAuthService _auth;

    [ObservableProperty]
    private User? _selectedUser;

    [ObservableProperty]
    private string _password = "";

    [ObservableProperty]
    private string _errorMessage = "";

    public ObservableCollection<User> Users { get; } = new();

    /// <summary>Raised with the user once the login succeeded.</summary>
    public event EventHandler<User>? LoggedIn;

    public LoginViewModel(IAuthService auth)
    {
        _auth = auth;
    }

    public async Task LoadAsync()
    {
        Users.Clear();
        foreach (var user in await _auth.GetActiveUsersAsync())
            Users.Add(user);
        // With no active users this stays null, and LoginAsync then asks for a user.
        SelectedUser = Users.FirstOrDefault();
    }

    [RelayCommand]
    private async Task LoginAsync()
    {
        ErrorMessage = "";
        if (SelectedUser == null)
        {
            ErrorMessage = "Choose a user.";
            return;
        }

        var user = await _auth.LoginAsync(SelectedUser.Id, Password);
        // The password is cleared after every attempt, whether it succeeded or failed.
        Password = "";
        if (user == null)
        {
            // Only the user's id is logged.
            Log.Information("Login refused for user {Id}", SelectedUser.Id);
            ErrorMessage = "Wrong password, or the user is not active.";
            return;
        }

        LoggedIn?.Invoke(this, user);
    }
}
