namespace JalneVik.Server;

/// <summary>
/// The provider the endpoints resolve their services from. While a request is handled it answers
/// from that request's own scope, so each request gets scoped services of its own; outside a
/// request it answers from the application's provider.
/// </summary>
internal sealed class RequestServices(IServiceProvider appServices) : IServiceProvider
{
    private static readonly AsyncLocal<IServiceProvider?> Current = new();

    public object? GetService(Type serviceType) => (Current.Value ?? appServices).GetService(serviceType);

    /// <summary>Runs the rest of one request in a scope of its own.</summary>
    public async Task InScopeAsync(Func<Task> next)
    {
        await using var scope = appServices.CreateAsyncScope();
        var previous = Current.Value;
        Current.Value = scope.ServiceProvider;
        try { await next(); }
        finally { Current.Value = previous; }
    }
}
