/*
 * Builds and starts the API host. It listens on port 5000 on every interface and registers the
 * infrastructure, application and server services, two hosted background services and SignalR.
 * Cross-origin calls are allowed only from loopback origins. It maps the notification hub and
 * every endpoint group, prints local and network URLs, awaits network discovery, and then runs the
 * server.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application;
using JalneVik.Core.Settings;
using JalneVik.Infrastructure;
using JalneVik.Server.Realtime;
using JalneVik.Server.Routes;
using JalneVik.Server.Services;
using System.Net.NetworkInformation;
using System.Net.Sockets;


var builder = WebApplication.CreateBuilder(args);

// ✅ Listen on all interfaces on port 5000
builder.WebHost.UseUrls("http://0.0.0.0:5000");

// ✅ ONE LINE - configures DB, repositories, services
builder.Services.AddJalneVikInfrastructure(builder.Configuration);
builder.Services.AddJalneVikApplication();
// Add other server services
builder.Services.AddSingleton<ISettingsCacheService, SettingsCacheService>();
builder.Services.AddSingleton<DashboardNotificationService>();
builder.Services.AddSingleton<ServerNetworkService>();
builder.Services.AddHostedService<VisitsBackgroundService>();
builder.Services.AddHostedService<DashboardBackgroundService>();
builder.Services.AddSignalR();

// CORS for Avalonia desktop client
builder.Services.AddCors(options =>
{
    options.AddPolicy("AllowDesktopClients", policy =>
    {
        policy.SetIsOriginAllowed(origin => Uri.TryCreate(origin, UriKind.Absolute, out var uri) && uri.IsLoopback) // ✅ accepts loopback origins only
              .AllowAnyHeader()
              .AllowAnyMethod()
              .AllowCredentials();
    });
});
var app = builder.Build();
app.UseCors("AllowDesktopClients"); // ✅ must be before routes
app.UseWebSockets();

// Hub clients connect at this path; UseWebSockets above lets SignalR use the WebSocket transport.
app.MapHub<NotificationHub>("/hubs/notifications");
// ✅ Register all endpoint groups (no business logic here)
app.MapApiEndpoints();


// ✅ runs INSTANTLY (no blocking)
var localIp = NetworkInterface.GetAllNetworkInterfaces()
    .FirstOrDefault(ni => ni.OperationalStatus == OperationalStatus.Up
                       && ni.NetworkInterfaceType != NetworkInterfaceType.Loopback)
    ?.GetIPProperties()
    .UnicastAddresses
    .FirstOrDefault(a => a.Address.AddressFamily == AddressFamily.InterNetwork)
    ?.Address.ToString() ?? "localhost";

Console.WriteLine($"✅ JalneVik API running:");
Console.WriteLine($"   Local:   http://localhost:5000");
// The network address is the first IPv4 address on the first non-loopback interface that is up,
// with localhost as the fallback when none is found.
Console.WriteLine($"   Network: http://{localIp}:5000");

// Discovery is awaited before Run, so the server only starts listening once it finishes. Run then
// blocks until shutdown.
await ServerNetworkService.DiscoverAsync();
app.Run();
