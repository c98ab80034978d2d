namespace JalneVik.Server;

/// <summary>
/// Marks, for the rest of one request, that account writes are restricted to the signed-in
/// user's own account (or to none when no one is signed in); a password change of one's own
/// stays allowed when the request is one. Admins and the creation of the first user run
/// without it.
/// </summary>
internal static class AccountWriteGuard
{
    /// <summary>The restriction of the request running on this async flow, if any.</summary>
    private sealed record Restriction(int? UserId, bool ChangesPassword);

    private static readonly AsyncLocal<Restriction?> CurrentRestriction = new();

    /// <summary>Restricts account writes until the returned scope is disposed.</summary>
    public static IDisposable Restrict(int? userId, bool changesPassword)
    {
        var previous = CurrentRestriction.Value;
        CurrentRestriction.Value = new Restriction(userId, changesPassword);
        return new Scope(previous);
    }

    private sealed class Scope(Restriction? previous) : IDisposable
    {
        public void Dispose() => CurrentRestriction.Value = previous;
    }
}
