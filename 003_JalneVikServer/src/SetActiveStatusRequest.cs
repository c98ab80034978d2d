/*
 * Record pairing a user id with the active flag to apply.
 */
namespace JalneVik.Server;

internal record SetActiveStatusRequest(int UserId, bool IsActive);
