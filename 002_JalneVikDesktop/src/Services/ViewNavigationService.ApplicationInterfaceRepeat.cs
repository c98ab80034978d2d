/*
 * Forwards each navigation request, with its view key and optional parameter, to subscribers of an
 * event.
 */
using System;

namespace JalneVik.Desktop.Services;

public class ViewNavigationService : global::JalneVik.Application.Interfaces.IViewNavigationService
{
    public event Action<string, object?>? NavigationRequested;

    public void NavigateTo(string viewKey, object? parameter = null)
    {
        // With no subscribers, the request is silently dropped.
        NavigationRequested?.Invoke(viewKey, parameter);
    }
}
