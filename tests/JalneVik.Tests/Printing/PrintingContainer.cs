using JalneVik.Desktop.Services;

namespace JalneVik.Tests.Printing;

/// <summary>
/// The printing services as the program's container builds them, on a fresh database whose
/// settings an admin has set to the given values.
/// </summary>
internal sealed class PrintingContainer : IAsyncDisposable
{
    private readonly ServiceProvider _root;
    private readonly AsyncServiceScope _scope;

    private PrintingContainer(ServiceProvider root)
    {
        _root = root;
        _scope = root.CreateAsyncScope();
    }

    public IHardwarePrintingService Hardware => _scope.ServiceProvider.GetRequiredService<IHardwarePrintingService>();
    public IA4DocumentService A4 => _scope.ServiceProvider.GetRequiredService<IA4DocumentService>();
    public IServiceProvider Services => _scope.ServiceProvider;

    public static async Task<PrintingContainer> CreateAsync(Dictionary<string, string> settings)
    {
        var container = new PrintingContainer(await ApplicationContainer.CreateAsync());
        var sp = container._scope.ServiceProvider;
        await sp.SignInAdminAsync();
        foreach (var (key, value) in settings)
            await sp.GetRequiredService<ISettingsService>().SetSettingAsync(key, value);
        return container;
    }

    public async ValueTask DisposeAsync()
    {
        await _scope.DisposeAsync();
        await _root.DisposeAsync();
    }
}
