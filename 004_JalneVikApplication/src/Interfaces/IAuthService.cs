/*
 * Contract for sign-in, the current user, user accounts, passwords and permission checks.
 */
using JalneVik.Core.Entities;

namespace JalneVik.Application.Interfaces;

public interface IAuthService
{
    /// <summary>
    /// Nullable; SetCurrentUser takes a non-null User.
    /// </summary>
    User? CurrentUser { get; }

    /// <summary>
    /// Sign-in is by numeric user id, not by name; a null result is how the signature reports that
    /// no user signed in.
    /// </summary>
    Task<User?> LoginAsync(int userId, string password);
    /// <summary>
    /// Permission flags are passed as key-to-bool pairs, the same shape that
    /// UpdateUserPermissionsAsync takes.
    /// </summary>
    Task<User> CreateUserAsync(string password, string fullName, string? jobTitle = null, bool isAdmin = false,
        Dictionary<string, bool>? permissions = null);
    Task<bool> ChangePasswordAsync(int userId, string currentPassword, string newPassword);
    Task<bool> ResetPasswordAsync(int userId, string newPassword);
    Task<bool> FullNameExistsAsync(string fullName, int? excludeUserId = null);
    Task<bool> HasAnyUserAsync();
    Task<List<User>> GetAllUsersAsync();
    Task<List<User>> GetActiveUsersAsync();
    Task<User?> GetUserByIdAsync(int id);
    void SetCurrentUser(User user);
    Task Logout();
    bool HasPermission(User? user, string permissionKey);
    Task UpdateUserPermissionsAsync(int userId, Dictionary<string, bool> permissions);
    Task UpdateUserProfileAsync(int userId, string fullName, string phone, string jobTitle);
    Task UpdateUserAdminStatusAsync(int userId, bool isAdmin);
    Task<User?> SetUserActiveStatusAsync(int userId, bool isActive);
}
