/*
 * Record pairing a user id with the new password to set.
 */
namespace JalneVik.Server;

internal record ResetPasswordRequest(int UserId, string NewPassword);
