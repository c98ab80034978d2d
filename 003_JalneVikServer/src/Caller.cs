using System;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

// Resolves the identity of the user performing an action.
internal static class Caller
{
    /// <summary>
    /// CurrentUser is dereferenced directly, so this requires a signed-in user.
    /// </summary>
    public static int Id(IServiceProvider services) =>
        services.GetRequiredService<IAuthService>().CurrentUser.Id;

    public static string Name(IServiceProvider services) =>
        services.GetRequiredService<IAuthService>().CurrentUser.FullName;
}
