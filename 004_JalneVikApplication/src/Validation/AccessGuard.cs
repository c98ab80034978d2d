/*
 * Throws PermissionDeniedException with a localized message unless a signed-in user exists, is
 * active and holds the named permission.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;

namespace Validation;

internal static class AccessGuard
{
    public static void RequirePermission(IAuthService auth, IStringLocalizer loc, string permission)
    {
        var user = auth.CurrentUser ?? throw new PermissionDeniedException(loc.Get("PosService.Msg.BelumLogin"));
        // An inactive user is refused without calling HasPermission and gets the same message as a
        // user lacking the permission.
        if (!user.IsActive || !auth.HasPermission(user, permission))
            throw new PermissionDeniedException(loc.Get("PosService.Msg.IzinTidakCukup"));
    }
}
