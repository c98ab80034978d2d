/*
 * Record pairing a user id with a nullable map of permission names to flags.
 */
using System.Collections.Generic;

namespace JalneVik.Server;

internal record UpdatePermissionsRequest(int UserId, Dictionary<string, bool>? Permissions);
