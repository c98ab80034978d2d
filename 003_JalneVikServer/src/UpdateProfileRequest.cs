/*
 * Record holding a user id, a full name, and a phone and job title that may be null.
 */
namespace JalneVik.Server;

internal record UpdateProfileRequest(int UserId, string FullName, string? Phone, string? JobTitle);
