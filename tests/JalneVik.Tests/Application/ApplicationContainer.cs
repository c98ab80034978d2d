using JalneVik.Desktop;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;

namespace JalneVik.Tests.Application;

/// <summary>
/// The services as the program registers them (App.ConfigureServices, the desktop's composition
/// root), on a fresh database of their own, and the steps the tests take on them.
/// </summary>
internal static class ApplicationContainer
{
    public const string AdminPassword = "1234";

    /// <summary>The container, with the test's own registrations (replace) added after the program's.</summary>
    public static async Task<ServiceProvider> CreateAsync(Action<IServiceCollection>? replace = null)
    {
        var services = await CreateServicesAsync();
        replace?.Invoke(services);
        return services.BuildServiceProvider();
    }

    public static async Task<IServiceCollection> CreateServicesAsync()
    {
        await FreshDatabase.CreateAsync();
        var services = new ServiceCollection();
        App.ConfigureServices(services);
        return services;
    }

    /// <summary>The container as the start builds it (App.BuildServices, kept in App.Services, which some screens read).</summary>
    public static async Task<IServiceProvider> BuildAppAsync()
    {
        await FreshDatabase.CreateAsync();
        return App.BuildServices();
    }

    /// <summary>A scope of the container with the first user, an admin, created and signed in.</summary>
    public static async Task<(IServiceProvider Sp, User Admin)> LoggedInAsync(this ServiceProvider root)
    {
        var sp = root.CreateScope().ServiceProvider;
        return (sp, await sp.SignInAdminAsync());
    }

    /// <summary>Creates the first user, an admin, and signs it in.</summary>
    public static async Task<User> SignInAdminAsync(this IServiceProvider sp)
    {
        var auth = sp.GetRequiredService<IAuthService>();
        var admin = await auth.CreateUserAsync(AdminPassword, "Admin", "Manager", isAdmin: true);
        await auth.LoginAsync(admin.Id, AdminPassword);
        return admin;
    }

    /// <summary>Switches the cash drawer on and opens a shift for the user.</summary>
    public static async Task<CashDrawerSession> OpenShiftAsync(this IServiceProvider sp, decimal openingBalance, int userId)
    {
        await sp.GetRequiredService<ISettingsService>().SetSettingAsync("CashDrawer.IsEnabled", true);
        return await sp.GetRequiredService<ICashDrawerService>().StartSessionAsync(openingBalance, userId);
    }

    /// <summary>Stores the entities (with what they reference) straight in the database.</summary>
    public static async Task SeedAsync(this IServiceProvider sp, params object[] entities)
    {
        await using var db = await sp.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContextAsync();
        db.AddRange(entities);
        await db.SaveChangesAsync();
    }
}
