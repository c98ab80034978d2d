/*
 * Implements the change notifier by doing nothing: every method ignores its arguments and returns
 * an already completed task, so awaiting callers continue at once.
 */
using JalneVik.Application.Interfaces;

namespace JalneVik.Application.Services;

public class NullNetworkChangeNotifier : INetworkChangeNotifier
{
    public Task NotifySettingChangedAsync(string key, string value)
    {
        return Task.CompletedTask;
    }

    public Task NotifyUserPreferenceChangedAsync(int userId, string key, string value)
    {
        return Task.CompletedTask;
    }

    public Task NotifyProductPromotionsChangedAsync(int productId)
    {
        return Task.CompletedTask;
    }
}
