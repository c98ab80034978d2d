using JalneVik.Desktop;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Tests.Infrastructure;

namespace JalneVik.Tests.Application;

/// <summary>
/// The services as the program registers them (App.ConfigureServices, the desktop's composition
/// root), on a fresh database of their own.
/// </summary>
internal static class ApplicationContainer
{
    public static async Task<ServiceProvider> CreateAsync() => (await CreateServicesAsync()).BuildServiceProvider();

    public static async Task<IServiceCollection> CreateServicesAsync()
    {
        await FreshDatabase.CreateAsync();
        var services = new ServiceCollection();
        App.ConfigureServices(services);
        return services;
    }
}
