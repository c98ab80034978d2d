/*
 * Lets callers await setting, user preference and product promotion change notifications while
 * nothing is actually sent.
 */
using JalneVik.Application.Interfaces;

namespace JalneVik.Application.Services;

/// <summary>
/// No-op implementation of <see cref="INetworkChangeNotifier"/>.
/// </summary>
public class NullNetworkChangeNotifier : INetworkChangeNotifier
{
    /// <summary>
    /// Each method returns an already-completed task and ignores its arguments, nulls included, so
    /// awaiting callers carry on at once.
    /// </summary>
    public Task NotifySettingChangedAsync(string key, string value) => Task.CompletedTask;
    public Task NotifyUserPreferenceChangedAsync(int userId, string key, string value) => Task.CompletedTask;
    public Task NotifyProductPromotionsChangedAsync(int productId) => Task.CompletedTask;
}
