/*
 * Provides two permission checks that return nothing on success and throw
 * PermissionDeniedException on failure. The first checks only the signed-in user and uses
 * localized messages. The second can instead load another user by id, then applies the same
 * active-and-permitted test.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Application.Services;

/// <summary>مساعد موحد لفحص الصلاحيات في خدمات التطبيق</summary>
internal static class PermissionGuard
{
    public static void EnsurePermission(IAuthService authService, JalneVik.Core.Interfaces.IStringLocalizer localizer, string permission)
    {
        var user = authService.CurrentUser;
        if (user is null)
            throw new JalneVik.Application.Services.PermissionDeniedException(localizer.Get("Common.UserNotLoggedIn"));
        // An inactive user is refused even when the permission is granted, and HasPermission is
        // not consulted for them.
        if (!user.IsActive || !authService.HasPermission(user, permission))
            throw new JalneVik.Application.Services.PermissionDeniedException(localizer.Get("Common.NoPermission"));
    }

    /// <summary>Checks the given user (the signed-in one when none is given) for the permission.</summary>
    public static async Task EnsureUserHasPermissionAsync(IDbContextFactory<JalneVikDbContext> contextFactory, IAuthService authService, int? userId, string permission)
    {
        var user = authService.CurrentUser;
        if (userId.HasValue)
        {
            using var context = await contextFactory.CreateDbContextAsync();
            // A given id replaces the signed-in user; if no row matches, user becomes null and is
            // refused below.
            user = await context.Users.AsNoTracking().FirstOrDefaultAsync(u => u.Id == userId.Value);
        }
        if (user is null || !user.IsActive || !authService.HasPermission(user, permission))
            throw new PermissionDeniedException(permission);
    }
}
