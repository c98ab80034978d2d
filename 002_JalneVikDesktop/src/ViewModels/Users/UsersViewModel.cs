/*
 * Manages the user accounts for an admin. The constructor builds the permission check boxes once
 * from PermissionKeys.Groups. Choosing a user reads that user's stored permission JSON into those
 * boxes. Creating a user or saving permissions turns the same boxes back into a dictionary of key
 * to on or off. Each command runs through RunAsync, and commands that change a user reload the
 * list with LoadAsync, which picks the same user again by Id.
 */
using System.Collections.ObjectModel;
using System.Text.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;
using JalneVik.Core.Constants;
using JalneVik.Core.Entities;

namespace JalneVik.Desktop.ViewModels.Users;

/// <summary>
/// Users screen: the users list, a form to add one, and for the chosen user the permission tree
/// (one PermissionGroupViewModel per PermissionKeys group), password reset and the active and admin
/// flags. Every change goes through IAuthService, which keeps its own admin and last-admin rules.
/// </summary>
public partial class UsersViewModel : ViewModelBase
{
    private readonly IAuthService _auth;
    private readonly IUserPreferencesService _preferences;

    public ObservableCollection<User> Users { get; } = new();
    public ObservableCollection<PermissionGroupViewModel> PermissionGroups { get; } = new();

    [ObservableProperty]
    private User? _selectedUser;

    [ObservableProperty]
    private string _newFullName = string.Empty;

    [ObservableProperty]
    private string _newJobTitle = string.Empty;

    [ObservableProperty]
    private string _newPassword = string.Empty;

    [ObservableProperty]
    private bool _newIsAdmin;

    [ObservableProperty]
    private string _resetPassword = string.Empty;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private string? _statusMessage;

    public UsersViewModel(IAuthService auth, IUserPreferencesService preferences)
    {
        _auth = auth;
        _preferences = preferences;
        // One set of boxes serves both the chosen user and the new-user form, so CreateUserAsync
        // grants whatever is ticked at that moment.
        foreach (var group in PermissionKeys.Groups)
        {
            var groupVm = new PermissionGroupViewModel(group.Key);
            // A key without a description shows the key itself as its text.
            foreach (var key in group.Value)
                groupVm.Permissions.Add(new PermissionItemViewModel(key,
                    PermissionKeys.Descriptions.TryGetValue(key, out var description) ? description : key, groupVm));
            PermissionGroups.Add(groupVm);
        }
    }

    /// <summary>
    /// Describes the signed-in user, not the chosen one.
    /// </summary>
    public bool IsAdmin => _auth.CurrentUser?.IsAdmin == true;

    [RelayCommand]
    public async Task LoadAsync()
    {
        // The Id is kept so the reload can choose the same user again. Failing that it takes the
        // first user, and an empty list leaves the selection null.
        var selectedId = SelectedUser?.Id;
        Users.Clear();
        foreach (var user in await _auth.GetAllUsersAsync()) Users.Add(user);
        SelectedUser = Users.FirstOrDefault(u => u.Id == selectedId) ?? Users.FirstOrDefault();
    }

    partial void OnSelectedUserChanged(User? value)
    {
        Dictionary<string, bool>? granted = null;
        // Malformed JSON is swallowed and leaves granted null, so every box ends up unticked.
        try { granted = value == null ? null : JsonSerializer.Deserialize<Dictionary<string, bool>>(value.Permissions); }
        catch (JsonException) { }
        foreach (var item in PermissionGroups.SelectMany(g => g.Permissions))
            item.IsSelected = granted != null && granted.TryGetValue(item.Key, out var on) && on;
    }

    [RelayCommand]
    private Task CreateUserAsync() => RunAsync(async () =>
    {
        // ToDictionary throws if a key appears in two groups, and RunAsync then reports that as an
        // error.
        var permissions = PermissionGroups.SelectMany(g => g.Permissions).ToDictionary(p => p.Key, p => p.IsSelected);
        var user = await _auth.CreateUserAsync(NewPassword, NewFullName.Trim(), NewJobTitle, NewIsAdmin, permissions);
        // The form is cleared only after the service has created the user.
        NewFullName = NewJobTitle = NewPassword = string.Empty;
        NewIsAdmin = false;
        await LoadAsync();
        // The new user is chosen by Id in the reloaded list, which also loads its permissions into
        // the boxes.
        SelectedUser = Users.FirstOrDefault(u => u.Id == user.Id);
    });

    [RelayCommand]
    private Task SavePermissionsAsync() => RunAsync(async () =>
    {
        if (SelectedUser == null) return;
        await _auth.UpdateUserPermissionsAsync(SelectedUser.Id,
            PermissionGroups.SelectMany(g => g.Permissions).ToDictionary(p => p.Key, p => p.IsSelected));
        await LoadAsync();
    });

    [RelayCommand]
    private Task ResetUserPasswordAsync() => RunAsync(async () =>
    {
        if (SelectedUser == null) return;
        // The reset field is cleared only when the service reports success.
        if (await _auth.ResetPasswordAsync(SelectedUser.Id, ResetPassword)) ResetPassword = string.Empty;
    });

    [RelayCommand]
    private Task ToggleActiveAsync() => RunAsync(async () =>
    {
        if (SelectedUser == null) return;
        // The flag sent is the opposite of the value loaded, and the reload then shows what the
        // service stored.
        await _auth.SetUserActiveStatusAsync(SelectedUser.Id, !SelectedUser.IsActive);
        await LoadAsync();
    });

    [RelayCommand]
    private Task ToggleAdminAsync() => RunAsync(async () =>
    {
        if (SelectedUser == null) return;
        await _auth.UpdateUserAdminStatusAsync(SelectedUser.Id, !SelectedUser.IsAdmin);
        await LoadAsync();
    });

    /// <summary>
    /// Clears both messages first and sets "Saved" only after the action completes. Any exception
    /// is turned into readable text through UserErrors.Text instead of escaping the command.
    /// </summary>
    private async Task RunAsync(Func<Task> action)
    {
        ErrorMessage = null;
        StatusMessage = null;
        try
        {
            await action();
            StatusMessage = "Saved";
        }
        catch (Exception ex) { ErrorMessage = UserErrors.Text(ex); }
    }
}
