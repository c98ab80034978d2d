/*
 * Adds the signed-in user's own settings to the users screen. The theme is read from the
 * preference store when the view loads, and it is stored and then applied in one step. The
 * password change has to pass the auth service's check of the current password. Both commands run
 * through RunAsync from the main part, so a failure shows in ErrorMessage and success shows in the
 * status text.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Services;

namespace JalneVik.Desktop.ViewModels.Users;

/// <summary>
/// The signed-in user's own part of the users screen: the theme preference (ThemeModes, stored
/// through IUserPreferencesService) and changing the own password with the current one.
/// </summary>
public partial class UsersViewModel
{
    public IReadOnlyList<string> ThemeModeOptions { get; } = [ThemeModes.Light, ThemeModes.Dark, ThemeModes.System];

    [ObservableProperty]
    private string _selectedThemeMode = ThemeModes.System;

    [ObservableProperty]
    private string _currentPassword = string.Empty;

    [ObservableProperty]
    private string _ownNewPassword = string.Empty;

    public string? CurrentUserName => _auth.CurrentUser?.FullName;

    public async Task LoadPreferencesAsync()
    {
        // With nobody signed in, the theme choice keeps its value, which is System at first.
        if (_auth.CurrentUser == null) return;
        // A preference that was never stored falls back to System.
        SelectedThemeMode = await _preferences.GetPreferenceAsync(PreferenceKeys.ThemeMode) ?? ThemeModes.System;
    }

    [RelayCommand]
    private Task SavePreferencesAsync() => RunAsync(async () =>
    {
        await _preferences.SetPreferenceAsync(PreferenceKeys.ThemeMode, SelectedThemeMode);
        // The theme is applied only after storing it succeeds, so if the store throws, the look
        // stays as it was.
        App.ApplyThemeMode(SelectedThemeMode);
    });

    [RelayCommand]
    private Task ChangeOwnPasswordAsync() => RunAsync(async () =>
    {
        var user = _auth.CurrentUser ?? throw new UnauthorizedAccessException(AuthStrings.UserNotInSession);
        // A false result becomes an exception, so RunAsync shows the error instead of "Saved".
        if (!await _auth.ChangePasswordAsync(user.Id, CurrentPassword, OwnNewPassword))
            throw new InvalidOperationException("The current password is wrong.");
        // Both password fields are cleared only after a successful change, so the user can retry
        // after a failure.
        CurrentPassword = OwnNewPassword = string.Empty;
    });
}
