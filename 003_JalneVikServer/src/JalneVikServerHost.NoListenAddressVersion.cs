using System.Net.Sockets;
using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.SignalR;
using Serilog;

namespace JalneVik.Server;

/// <summary>
/// Hosts the ASP.NET Core HTTP + SignalR backend that the desktop runs in Server mode:
/// - builds its own WebApplication instance inside the desktop process
/// - reuses the desktop service provider so services share state
/// - validates every request via X-Api-Key header
/// </summary>
public static class JalneVikServerHost
{
    private static WebApplication? _app;
    public static IHubContext<NetworkHub>? HubContext { get; private set; }

    /// <summary>Snapshot of active SignalR connection count.</summary>
    public static int GetConnectedDeviceCount() => NetworkHub.GetConnectedDeviceCount();

    public static List<string> GetConnectedDevices() => NetworkHub.GetConnectedDeviceAddresses();

    public static async Task StartAsync(
        IServiceProvider appServices,
        int port,
        string apiKey)
    {
        if (_app != null) return;

        var builder = WebApplication.CreateBuilder();
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://0.0.0.0:{port}");

        // Service layer services are resolved from the existing appServices provider.
        // Here we only add framework services the server needs (SignalR + JSON).
        builder.Services.AddSignalR();
        builder.Services.Configure<Microsoft.AspNetCore.Http.Json.JsonOptions>(options =>
        {
            options.SerializerOptions.ReferenceHandler = ReferenceHandler.IgnoreCycles;
            // Serialize public fields as well as properties.
            options.SerializerOptions.IncludeFields = true;
        });

        var app = builder.Build();

        // Global exception middleware: log the failure and answer 400 with the
        // error message so clients don't treat it as success.
        app.Use(async (context, next) =>
        {
            try
            {
                await next();
            }
            catch (Exception ex)
            {
                Log.Error(ex,
                    "JalneVik.Server: Unhandled exception handling {Method} {Path}",
                    context.Request.Method, context.Request.Path);
                if (!context.Response.HasStarted)
                {
                    context.Response.StatusCode = StatusCodes.Status400BadRequest;
                    await context.Response.WriteAsJsonAsync(new { error = ex.Message });
                }
            }
        });

        // Reject anything missing the client's expected API key.
        // /health is left unauthenticated so clients can probe server liveness
        // before they have authenticated.
        app.Use(async (context, next) =>
        {
            if (context.Request.Path == "/health")
            {
                await next();
                return;
            }
            if (!context.Request.Headers.TryGetValue("X-Api-Key", out var key)
                || !string.Equals(key, apiKey, StringComparison.OrdinalIgnoreCase))
            {
                context.Response.StatusCode = StatusCodes.Status401Unauthorized;
                return;
            }
            await next();
        });

        // Scope UserSession to this request so service calls from different
        // clients run as the user behind their own session token.
        app.Use(async (context, next) =>
        {
            // /health is auth-exempt so it does not get a session scope either.
            if (context.Request.Path == "/health")
            {
                await next();
                return;
            }
            context.Request.Headers.TryGetValue("X-Session-Token", out var tokenValues);
            var userId = SessionTokenStore.ResolveAndTouch((string?)tokenValues);
            JalneVik.Core.Entities.User? user = null;
            if (userId is { } id)
            {
                var authService = appServices.GetRequiredService<JalneVik.Application.Interfaces.IAuthService>();
                user = await authService.GetUserByIdAsync(id);
            }
            using (Application.Services.UserSession.EnterHttpRequestScope(user))
            {
                await next();
            }
        });

        NetworkHub.SetApiKey(apiKey);
        app.MapHub<NetworkHub>("/hub/network");

        app.MapGet("/health", () => Results.Ok(new { status = "ok" }));

        // Diagnostic endpoint for monitoring connections.
        app.MapGet("/api/network/status", () => Results.Ok(new
        {
            activeConnections = GetConnectedDeviceCount(),
            connectedDeviceDetails = GetConnectedDevices()
        }));

        // --- Domain endpoint bindings ---
        // Each file owns a bounded context; this host just wires them up.
        ProductEndpoints.Map(app, appServices);
        AuthEndpoints.Map(app, appServices);
        CategoryEndpoints.Map(app, appServices);
        ChargeTypeEndpoints.Map(app, appServices);
        StationEndpoints.Map(app, appServices);
        FloorEndpoints.Map(app, appServices);
        ItemNoteEndpoints.Map(app, appServices);
        CustomerEndpoints.Map(app, appServices);
        SupplierEndpoints.Map(app, appServices);
        DebtEndpoints.Map(app, appServices);
        SupplierDebtEndpoints.Map(app, appServices);
        CashDrawerEndpoints.Map(app, appServices);
        ExpenseEndpoints.Map(app, appServices);
        InventoryEndpoints.Map(app, appServices);
        InvoiceEndpoints.Map(app, appServices);
        LoyaltyEndpoints.Map(app, appServices);
        PurchaseOrderEndpoints.Map(app, appServices);
        QuickButtonEndpoints.Map(app, appServices);
        ReportingEndpoints.Map(app, appServices);
        SettingsEndpoints.Map(app, appServices);
        AuditEndpoints.Map(app, appServices);
        PosDiagnosticEndpoints.Map(app, appServices);
        UserPreferencesEndpoints.Map(app, appServices);
        ImageEndpoints.Map(app, appServices);
        BrandingEndpoints.Map(app, appServices);

        HubContext = app.Services.GetRequiredService<IHubContext<NetworkHub>>();

        _app = app;
        await app.StartAsync();

        Log.Information("JalneVik.Server: Host API listening on port {Port}", port);
    }

    public static async Task StopAsync()
    {
        if (_app == null) return;

        await _app.StopAsync();
        await _app.DisposeAsync();
        _app = null;
        HubContext = null;
    }
}
