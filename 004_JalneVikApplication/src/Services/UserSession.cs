/*
 * Holds the signed-in user in one of two places. Inside a request scope it lives in an ambient
 * value that follows the async flow; with no scope active it lives on the instance. The API host
 * enters a scope after validating a token and disposes it when the request ends. Session
 * revocation is a process-wide static callback that the host registers.
 */
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;

namespace JalneVik.Application.Services;

public class UserSession : IUserSession
{
    // The signed-in user lives in AsyncLocal so every request's async continuation keeps
    // its own copy even when the API serves many users concurrently.
    private static readonly AsyncLocal<RequestScopeData?> _requestState = new();
    /// <summary>
    /// Shared by all instances; a later registration replaces an earlier one, and revoking before
    /// any registration does nothing.
    /// </summary>
    private static Action<int>? _sessionRevoker;
    private User? _user;
    private string? _token;

    public User? CurrentUser
    {
        // Inside a scope the instance field is ignored, even when the scope was entered with a
        // null user.
        get => _requestState.Value == null ? _user : _requestState.Value.Account;
        set
        {
            if (_requestState.Value != null)
                _requestState.Value.Account = value;
            else
                _user = value;
        }
    }

    public string SessionToken
    {
        get => _token!;
        set => _token = value;

    }

    public static void RegisterSessionRevoker(Action<int> revoker)
    {
        _sessionRevoker = revoker;
    }

    public static void RevokeUserSessions(int userId)
    {
        _sessionRevoker?.Invoke(userId);
    }

    private sealed class RequestScopeData
    {
        public User? Account;
    }

    // The API host enters a request scope after validating the bearer token. CurrentUser
    // is then a request-local AsyncLocal value until the returned scope is disposed.
    public static IDisposable EnterHttpRequestScope(User? user)
    {
        // A new holder is created on each call, so entering again replaces the current scope
        // instead of stacking on it.
        _requestState.Value = new RequestScopeData { Account = user };
        return new RequestScopeDisposer();
    }

    private sealed class RequestScopeDisposer : IDisposable
    {
        /// <summary>
        /// Clears rather than restores, so after disposal CurrentUser falls back to the instance
        /// field even if an outer scope was active.
        /// </summary>
        public void Dispose() => _requestState.Value = null;
    }
}
