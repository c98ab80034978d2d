namespace JalneVik.Server;

/// <summary>
/// Login request payload.
/// </summary>
internal record LoginRequest(int UserId, string Password);

/// <summary>
/// User creation request.
/// </summary>
internal record CreateUserRequest(
    string Password,
    string FullName,
    string JobTitle,
    bool IsAdmin,
    Dictionary<string, bool> Permissions
);

/// <summary>
/// Change password request.
/// </summary>
internal record ChangePasswordRequest(int UserId, string CurrentPassword, string NewPassword);

/// <summary>
/// Reset password request.
/// </summary>
internal record ResetPasswordRequest(int UserId, string NewPassword);

/// <summary>
/// Update permissions request.
/// </summary>
internal record UpdatePermissionsRequest(int UserId, Dictionary<string, bool> Permissions);

/// <summary>
/// Update user profile request.
/// </summary>
internal record UpdateProfileRequest(
    int UserId,
    string? FullName,
    string? Phone,
    string? JobTitle
);

/// <summary>
/// Update admin status request.
/// </summary>
internal record UpdateAdminStatusRequest(int UserId, bool IsAdmin);

/// <summary>
/// Set active status request.
/// </summary>
internal record SetActiveStatusRequest(int UserId, bool IsActive);
