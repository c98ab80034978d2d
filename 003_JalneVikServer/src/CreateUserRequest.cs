/*
 * Record holding a new user's password, full name, optional job title, admin flag and nullable map
 * of string keys to flags.
 */
using System.Collections.Generic;

namespace JalneVik.Server;

internal record CreateUserRequest(
    string Password,
    string FullName,
    string? JobTitle,
    bool IsAdmin,
    Dictionary<string, bool>? Permissions);
