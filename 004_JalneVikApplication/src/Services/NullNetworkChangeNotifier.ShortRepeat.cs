/*
 * Implements the change notifier with methods that send nothing and return an already completed
 * task, so callers can still await them.
 */
using JalneVik.Application.Interfaces;

namespace JalneVik.Application.Services;

public class NullNetworkChangeNotifier : INetworkChangeNotifier
{
    public Task NotifySettingChangedAsync(string key, string value) => Task.CompletedTask;
    public Task NotifyUserPreferenceChangedAsync(int userId, string key, string value) => Task.CompletedTask;
    public Task NotifyProductPromotionsChangedAsync(int productId) => Task.CompletedTask;
}
