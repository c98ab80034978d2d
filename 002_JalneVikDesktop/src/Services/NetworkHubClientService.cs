/*
 * Opens a SignalR connection to a host's network hub, sending the API key as a header, and passes
 * three server events on as messenger messages for other parts of the app. The connection is
 * stored in a static field only once it has started. When the connection closes, the field is
 * cleared so that a later StartAsync call can connect again. A failed start is logged, not thrown.
 */
using Microsoft.AspNetCore.SignalR.Client;
using CommunityToolkit.Mvvm.Messaging;
using JalneVik.Desktop.Messages;
using Serilog;

namespace JalneVik.Desktop.Services
{
    public static class NetworkHubClientService
    {
        private static HubConnection? _connection;

        public static async Task StartAsync(string hostAddress, int port, string apiKey)
        {
            // While a started connection is stored, later calls return without connecting again.
            if (_connection != null)
                return;

            var connection = new HubConnectionBuilder()
                .WithUrl($"http://{hostAddress}:{port}/hub/network", options =>
                {
                    options.Headers.Add("X-Api-Key", apiKey);
                })
                .WithAutomaticReconnect()
                .Build();

            connection.On<string, string>("SettingChanged", (key, value) =>
            {
                WeakReferenceMessenger.Default.Send(new SettingChangedMessage(key, value));
            });

            connection.On<int, string, string>("UserPreferenceChanged", (userId, key, value) =>
            {
                WeakReferenceMessenger.Default.Send(new UserPreferenceChangedMessage(userId, key, value));
            });

            // The promotions event carries only a product id, which is sent on as a general
            // product-updated message.
            connection.On<int>("ProductPromotionsChanged", (productId) =>
            {
                WeakReferenceMessenger.Default.Send(new ProductUpdatedMessage(productId));
            });

            connection.Reconnected += (connectionId) =>
            {
                Log.Information("SignalR Reconnected");
                return Task.CompletedTask;
            };

            connection.Closed += (error) =>
            {
                Log.Warning(error, "SignalR Connection Closed");
                // The reference check keeps a closed old connection from clearing a newer stored
                // one.
                if (ReferenceEquals(_connection, connection))
                    _connection = null;
                return Task.CompletedTask;
            };

            try
            {
                await connection.StartAsync();
                // The field is set only after the start succeeds, so a failed attempt leaves it
                // null and the next call tries again.
                _connection = connection;
                Log.Information("SignalR Client Connected to {Host}:{Port}", hostAddress, port);
            }
            catch (Exception ex)
            {
                Log.Warning(ex, "SignalR Client failed to start");
            }
        }
    }
}
