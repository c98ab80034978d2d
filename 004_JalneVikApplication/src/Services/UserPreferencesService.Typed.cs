namespace JalneVik.Application.Services;

public partial class UserPreferencesService
{
    public Task<T?> GetPreferenceAsync<T>(string key, T? defaultValue = default)
    {
        var user = _authService.CurrentUser;
        if (user is null)
            return Task.FromResult(defaultValue);

        var json = Parse(user.Preferences);
        // A missing key and a stored JSON null both give the caller's default.
        if (!json.TryGetPropertyValue(key, out var node) || node is null)
            return Task.FromResult(defaultValue);

        try
        {
            // A value of the wrong JSON kind for T is read again as text below, and falls back to
            // the default when that text does not convert either.
            return Task.FromResult(node.GetValue<T>());
        }
        catch
        {
            // A value saved as text by the generic setter is converted back to T here.
            try { return Task.FromResult((T?)Convert.ChangeType(node.GetValue<string>(), Nullable.GetUnderlyingType(typeof(T)) ?? typeof(T))); }
            catch { return Task.FromResult(defaultValue); }
        }
    }
}
