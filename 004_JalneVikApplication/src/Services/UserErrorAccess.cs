/*
 * Gates an action on a user's permission and throws UnauthorizedAccessException, built through
 * UserErrors.WithText with a second text, when access is denied. The async variant checks a user
 * id against the database, while the sync variant trusts the auth service's current user.
 */
namespace JalneVik.Application.Services;

using System;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Infrastructure.Data;
using JalneVik.Application.Interfaces;

internal static class UserErrorAccess{
    /// <summary>
    /// Throws at the first failing stage: a bad id, an absent or inactive user, or a missing
    /// permission.
    /// </summary>
    public static async Task CheckAsync(IDbContextFactory<JalneVikDbContext> factory, IAuthService authService, int? currentUserId, string permission)
    {
        // A null or non-positive id is rejected before any context is created.
        if (currentUserId == null || currentUserId <= 0)
        {
            throw UserErrors.WithText<UnauthorizedAccessException>(new UnauthorizedAccessException(oa.ud.bL()), oa.ud.bl());
        }

        using var context = await factory.CreateDbContextAsync();
        // Inactive users fail here exactly like missing ones.
        var user = await context.Users.AsNoTracking()
            .FirstOrDefaultAsync(user => user.Id == currentUserId && user.IsActive)
            ?? throw UserErrors.WithText<UnauthorizedAccessException>(new UnauthorizedAccessException(oa.ud.ED()), oa.ud.Ed());
        if (!authService.HasPermission(user, permission))
        {
            throw UserErrors.WithText<UnauthorizedAccessException>(new UnauthorizedAccessException(oa.ud.bM()), oa.ud.bm());
        }
    }

    /// <summary>
    /// Uses no database, so permissions come from whatever user object the auth service holds.
    /// </summary>
    public static void Check(IAuthService authService, string permission)
    {
        var user = authService.CurrentUser
            ?? throw UserErrors.WithText<UnauthorizedAccessException>(new UnauthorizedAccessException(oa.ud.bL()), oa.ud.bl());
        if (!authService.HasPermission(user, permission))
        {
            throw UserErrors.WithText<UnauthorizedAccessException>(new UnauthorizedAccessException(oa.ud.bM()), oa.ud.bm());
        }
    }
}
