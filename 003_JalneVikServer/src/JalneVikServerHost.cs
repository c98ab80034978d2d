using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Routing;
using Microsoft.AspNetCore.SignalR;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Serilog;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using System.Linq;
using System.Text.Json.Serialization.Metadata;

namespace JalneVik.Server;

/// <summary>
/// Hosts the SignalR network server when this PC enables the "act as server" option.
/// Provides an HTTP endpoint so terminals can connect across the network automatically.
/// </summary>
public static class JalneVikServerHost
{
    private static WebApplication? _app;
    public static IHubContext<NetworkHub>? HubContext { get; private set; }

    public static int GetConnectedDeviceCount()
    {
        return NetworkHub.GetConnectedDeviceCount();
    }

    public static List<string> GetConnectedDevices()
    {
        return NetworkHub.GetConnectedDeviceAddresses();
    }

    /// <summary>
    /// Every route the embedded web server has built.
    /// </summary>
    internal static IEnumerable<RouteEndpoint> Routes =>
        ((IEndpointRouteBuilder?)_app)?.DataSources.SelectMany(s => s.Endpoints).OfType<RouteEndpoint>()
        ?? [];

    public static async Task StartAsync(IServiceProvider appServices, int port, string apiKey, string listenAddress = "0.0.0.0")
    {
        // A second start while a host exists does nothing. _app is set only just before listening
        // begins.
        if (_app is not null) return;

        var builder = WebApplication.CreateBuilder();
        // Framework logging is removed, and the server logs only through the static Serilog Log.
        builder.Logging.ClearProviders();
        builder.WebHost.UseUrls($"http://{listenAddress}:{port}");
        builder.Services.AddSignalR();

        // Request bodies are bound through a resolver built from the data model.
        IJsonTypeInfoResolver requestBodies;
        // The context is created only to read the data model and is disposed at once.
        using (var model = appServices.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContext())
            requestBodies = RequestBodyRelations.Resolver(model.Model);

        // A new server starts with no failed attempts and no sessions left over
        // from a previous run.
        FailedKeyLimiter.Clear();
        FailedLoginLimiter.Clear();
        SessionTokenStore.Clear();

        // This database's index of its own products.
        using (var products = appServices.GetRequiredService<IDbContextFactory<JalneVikDbContext>>().CreateDbContext())
            OwnProducts.Load(products.Database.GetDbConnection().DataSource);

        // Signing out revokes the user's session tokens on this server.
        UserSession.RegisterSessionRevoker(SessionTokenStore.RevokeForUser);

        builder.Services.Configure<Microsoft.AspNetCore.Http.Json.JsonOptions>(options =>
        {
            options.SerializerOptions.TypeInfoResolver = requestBodies;
            // Object cycles are written as null instead of failing serialization.
            options.SerializerOptions.ReferenceHandler = System.Text.Json.Serialization.ReferenceHandler.IgnoreCycles;
            options.SerializerOptions.IncludeFields = true; // read field-style props when binding requests
        });

        var app = builder.Build();

        // Each request resolves its services from a scope of its own: the endpoints are given a
        // provider that answers from the scope of the request being handled.
        var requestServices = new RequestServices(appServices);

        // Mark error responses with this device's language for the phone.
        app.Use(async (context, next) =>
        {
            // OnStarting runs just before the headers are sent, so the status checked is the final
            // one. That includes error statuses set by the handlers registered after this one.
            context.Response.OnStarting(() =>
            {
                if (context.Response.StatusCode >= 400)
                    context.Response.Headers["X-Error-Language"] =
                        appServices.GetRequiredService<IStringLocalizer>().CurrentLanguage;
                return Task.CompletedTask;
            });
            await next();
        });

        // Request error handler
        app.Use(async (context, next) =>
        {
            // This handler comes before the key and session checks, so exceptions thrown there are
            // also answered as JSON.
            try
            {
                await next();
            }
            catch (Exception ex)
            {
                Log.Error(ex, "JalneVik.Server: Unhandled exception handling {Method} {Path}",
                    context.Request.Method, context.Request.Path);
                // Once the response has started, its status can no longer change, so the exception
                // is only logged.
                if (!context.Response.HasStarted)
                {
                    // Only UnauthorizedAccessException maps to 403. Every other exception is
                    // answered as 400, server faults included.
                    context.Response.StatusCode = ex is UnauthorizedAccessException ? 403 : 400;
                    // A translated message for the user where there is one;
                    // otherwise the exception's own.
                    var localizer = appServices.GetService(typeof(IStringLocalizer)) as IStringLocalizer;
                    // GetService returns null when no localizer is registered. Translate may also
                    // return null, and either way the exception's message is used.
                    var message = localizer is not null ? UserErrors.Translate(ex, localizer.Get) : null;
                    await context.Response.WriteAsJsonAsync(new { error = message ?? ex.Message });
                }
            }
        });

        app.Use((context, next) => requestServices.InScopeAsync(next));

        // Every request but the health check must carry the network key. The
        // comparison is constant time, and a guessing address is held off.
        app.Use(async (context, next) =>
        {
            // The health check is the one path that needs neither the key nor a session.
            if (context.Request.Path == "/health") { await next(); return; }
            var address = context.Connection.RemoteIpAddress?.ToString() ?? "unknown";
            var presented = context.Request.Headers.TryGetValue("X-Api-Key", out var key);
            // The limiter gets two separate facts: whether a non-empty key was sent and whether it
            // matched. Blocked answers 429 with a message, while Wrong answers a bare 401 with no
            // body.
            switch (FailedKeyLimiter.Check(address, presented && !string.IsNullOrEmpty(key),
                presented && FailedKeyLimiter.FixedTimeEqualsIgnoreCase(key!, apiKey)))
            {
                case FailedKeyLimiter.KeyCheck.Blocked: await Refuse(context, appServices, 429, nameof(Strings.Network_TooManyWrongKeys)); return;
                case FailedKeyLimiter.KeyCheck.Wrong:
                    // Only a non-empty wrong key is logged, so requests that bring no key add
                    // nothing to the log.
                    if (!string.IsNullOrEmpty(key)) Log.Warning("JalneVik.Server: wrong network key from {Address}", address);
                    context.Response.StatusCode = 401;
                    return;
            }
            await next();
        });

        // The session: a till holding a valid token is its user here, and one
        // that does not is left with just what anyone may ask for.
        app.Use(async (context, next) =>
        {
            if (context.Request.Path == "/health") { await next(); return; }

            var token = context.Request.Headers.TryGetValue("X-Session-Token", out var t) ? t.ToString() : null;
            User? session = null;
            var userId = SessionTokenStore.ResolveAndTouch(token);
            if (userId is not null)
                session = await appServices.GetRequiredService<IAuthService>().GetUserByIdAsync(userId.Value);
            // A deactivated user's token still resolves, but the request is handled as if it had
            // no session.
            if (session is not null && !session.IsActive) session = null;

            // Creating a user without a session is allowed only while there is
            // no user at all.
            var signInForming = session is null
                && context.Request.Path.Value?.TrimEnd('/')
                    .Equals("/api/auth/create-user", StringComparison.OrdinalIgnoreCase) == true
                && !await appServices.GetRequiredService<IAuthService>().HasAnyUserAsync();

            // The checks run in this order: no session, then route permission, then record
            // protocol. A refused request never reaches the later checks.
            if (session is null && !signInForming && !AnonymousWrites.IsAllowed(context.Request))
                await Refuse(context, appServices, StatusCodes.Status403Forbidden, nameof(Strings.Network_SignInAgain));
            else if (session is not null
                && context.Request.Path.StartsWithSegments("/hub") == false
                && context.GetEndpoint() is RouteEndpoint { RoutePattern.RawText: { } routePath }
                && !RoutePermissions.Allows(appServices.GetRequiredService<IAuthService>(), session, context.Request.Method, routePath))
            {
                Log.Warning("JalneVik.Server: user {UserId} may not {Method} {Path}",
                    session.Id, context.Request.Method, context.Request.Path);
                await Refuse(context, appServices, StatusCodes.Status403Forbidden, nameof(Strings.Permission_Denied));
            }
            // A till whose record protocol this server does not accept is asked
            // to update.
            else if (!LedgerProtocol.IsAccepted(context.Request.Method, context.Request.Path.Value?.TrimStart('/'),
                    context.Request.Headers.TryGetValue("X-JalneVik-Ledger", out var ledger) ? ledger.ToString() : null))
            {
                Log.Warning("JalneVik.Server: refused {Method} {Path} from a till on an older version",
                    context.Request.Method, context.Request.Path);
                await Refuse(context, appServices, StatusCodes.Status426UpgradeRequired, nameof(Strings.Network_UpdateThisPc));
            }
            else
            {
                // The guard is told about password changes so a non-admin may still change their
                // own password under it.
                var changesPassword = session is not null
                    && context.Request.Path.Value?.TrimEnd('/')
                        .Equals("/api/auth/change-password", StringComparison.OrdinalIgnoreCase) == true;

                // Admins and the creation of the first user write without the
                // account write guard.
                using (UserSession.EnterHttpRequestScope(session))
                using (session?.IsAdmin == true || signInForming
                    ? null
                    : AccountWriteGuard.Restrict(session?.Id, changesPassword))
                    await next();
            }
        });

        // The hub is given the same key the HTTP middleware checks.
        NetworkHub.SetApiKey(apiKey);
        app.MapHub<NetworkHub>("/hub/network");

        // Network discovery endpoints
        app.MapGet("/health", () => Results.Ok(new { status = "ok" }));

        // Unlike /health, this route sits behind both the key and the session checks.
        app.MapGet("/api/network/status", () =>
            Results.Ok(new { connectedDevices = GetConnectedDeviceCount(), devices = GetConnectedDevices() }));

        // Feature endpoints
        ProductEndpoints.Map(app, requestServices);
        AuthEndpoints.Map(app, requestServices);
        CategoryEndpoints.Map(app, requestServices);
        ChargeTypeEndpoints.Map(app, requestServices);
        ClothingCatalogEndpoints.Map(app, requestServices);
        ServicesCatalogEndpoints.Map(app, requestServices);
        ServiceOrderEndpoints.Map(app, requestServices);
        WorkerEarningsEndpoints.Map(app, requestServices);
        ServiceReportEndpoints.Map(app, requestServices);
        ProductVariantEndpoints.Map(app, requestServices);
        StationEndpoints.Map(app, requestServices);
        FloorEndpoints.Map(app, requestServices);
        ItemNoteEndpoints.Map(app, requestServices);
        CustomerEndpoints.Map(app, requestServices);
        SupplierEndpoints.Map(app, requestServices);
        DebtEndpoints.Map(app, requestServices);
        SupplierDebtEndpoints.Map(app, requestServices);
        CashDrawerEndpoints.Map(app, requestServices);
        ExpenseEndpoints.Map(app, requestServices);
        InventoryEndpoints.Map(app, requestServices);
        InvoiceEndpoints.Map(app, requestServices);
        LoyaltyEndpoints.Map(app, requestServices);
        PurchaseOrderEndpoints.Map(app, requestServices);
        QuickButtonEndpoints.Map(app, requestServices);
        ReportingEndpoints.Map(app, requestServices);
        SettingsEndpoints.Map(app, requestServices);
        AuditEndpoints.Map(app, requestServices);
        PosDiagnosticEndpoints.Map(app, requestServices);
        UserPreferencesEndpoints.Map(app, requestServices);
        ImageEndpoints.Map(app, requestServices);
        BrandingEndpoints.Map(app, requestServices);

        // HubContext is set before listening starts, so it is available as soon as tills can
        // connect.
        HubContext = app.Services.GetRequiredService<IHubContext<NetworkHub>>();
        _app = app;
        await app.StartAsync();
        Log.Information("JalneVik.Server: Host API listening on port {Port}", port);
    }

    private static Task Refuse(HttpContext context, IServiceProvider appServices, int status, string messageKey)
    {
        context.Response.StatusCode = status;
        return context.Response.WriteAsJsonAsync(new { error = appServices.GetRequiredService<IStringLocalizer>().Get(messageKey) });
    }


    public static async Task StopAsync()
    {
        // Sign-outs no longer revoke tokens on a stopped server.
        UserSession.RegisterSessionRevoker(null);
        // The saved values are this server's, and belong to no next one.
        SessionTokenStore.Clear();
        FailedLoginLimiter.Clear();
        FailedKeyLimiter.Clear();
        // Tokens and limiters are cleared even when no host is running.
        if (_app is null) return;
        await _app.StopAsync();
        await _app.DisposeAsync(); // releases the listening socket so Start can rebind it
        _app = null;
        HubContext = null;
    }
}
