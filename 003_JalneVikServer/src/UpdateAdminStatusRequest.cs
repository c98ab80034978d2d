/*
 * Record pairing a user id with the admin flag to apply.
 */
namespace JalneVik.Server;

internal record UpdateAdminStatusRequest(int UserId, bool IsAdmin);
