using System.Text.Json;
using JalneVik.Core.Constants;

namespace JalneVik.Application.Services;

/// <summary>
/// Text keys of the auth service's messages; each key is its own name, for the localizer to look up.
/// </summary>
internal static class SResource
{
    public const string Unauthorized = nameof(Unauthorized);
    public const string User = nameof(User);
    public const string UserAddExistsError = nameof(UserAddExistsError);
    public const string UserCreatedSuccess = nameof(UserCreatedSuccess);
    public const string LoginSuccess = nameof(LoginSuccess);
    public const string LogoutSuccess = nameof(LogoutSuccess);
    public const string PasswordChangedSuccess = nameof(PasswordChangedSuccess);
    public const string PasswordResetSuccess = nameof(PasswordResetSuccess);
    public const string UserPermissionsUpdatedSuccess = nameof(UserPermissionsUpdatedSuccess);
    public const string UserProfileUpdatedSuccess = nameof(UserProfileUpdatedSuccess);
    public const string UserStatusUpdatedSuccess = nameof(UserStatusUpdatedSuccess);
    public const string LastAdminProtected = nameof(LastAdminProtected);
    public const string LastAdminDeactivationProtected = nameof(LastAdminDeactivationProtected);
}

/// <summary>
/// Entity names written to the audit log.
/// </summary>
internal static class AuditEntities
{
    public const string User = nameof(User);
}

/// <summary>
/// A user's permissions JSON with every known permission key on or off.
/// </summary>
internal static class WellKnownPermissions
{
    private static IEnumerable<string> AllKeys => PermissionKeys.Groups.Values.SelectMany(k => k).Distinct();

    public static string AllEnabledJson() => JsonSerializer.Serialize(AllKeys.ToDictionary(k => k, _ => true));

    public static string AllDisabledJson() => JsonSerializer.Serialize(AllKeys.ToDictionary(k => k, _ => false));
}
