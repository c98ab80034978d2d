/*
 * Immutable record holding a user id with the current and new passwords.
 */
namespace JalneVik.Server;

internal record ChangePasswordRequest(int UserId, string CurrentPassword, string NewPassword);
