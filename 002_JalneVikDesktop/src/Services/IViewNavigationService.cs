/*
 * Contract pairing NavigateTo with a NavigationRequested event of the same key-and-parameter
 * shape.
 */
using System;

namespace JalneVik.Desktop.Services;

public interface IViewNavigationService
{
    event Action<string, object> NavigationRequested;
    void NavigateTo(string viewKey, object parameter = null);
}
