/*
 * Forwards navigation requests as an event. A call with no subscribers does nothing, and handlers
 * run synchronously on the caller's thread.
 */
namespace JalneVik.Desktop.Services;

public class ViewNavigationService : IViewNavigationService
{
    public event Action<string, object?>? NavigationRequested;

    public void NavigateTo(string viewKey, object? parameter = null)
        => NavigationRequested?.Invoke(viewKey, parameter);
}
