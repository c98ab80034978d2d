using FluentValidation;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;
using JalneVik.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Tests.Infrastructure;

namespace JalneVik.Tests.Application;

/// <summary>
/// The services as the program registers them, on a fresh database of their own. AddApplication
/// does not compile yet, so its lines for the services that do are repeated here; swap them for
/// services.AddApplication() once it compiles.
/// </summary>
internal static class ApplicationContainer
{
    public static async Task<ServiceProvider> CreateAsync() => (await CreateServicesAsync()).BuildServiceProvider();

    public static async Task<IServiceCollection> CreateServicesAsync()
    {
        await FreshDatabase.CreateAsync();
        var services = new ServiceCollection().AddJalneVikInfrastructure();
        // The program's own text lookup (registered by the desktop's start).
        services.AddSingleton<JalneVik.Core.Interfaces.IStringLocalizer, JalneVik.Desktop.Services.LocalizationService>();

        services.AddValidatorsFromAssembly(typeof(AuthService).Assembly, ServiceLifetime.Singleton);
        services.AddSingleton<IUserSession, UserSession>();
        services.AddSingleton<IAuthService, AuthService>();
        services.AddSingleton<IAuditService, AuditService>();
        services.AddScoped<IQuickButtonService, QuickButtonService>();
        services.AddScoped<IItemNoteService, ItemNoteService>();
        services.AddSingleton<ISettingsService, SettingsService>();
        services.AddScoped<ICashDrawerService, CashDrawerService>();
        return services;
    }
}
