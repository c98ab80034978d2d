/*
 * Client-side authentication service that calls the server's "api/auth/" endpoints and keeps the
 * logged-in user and session token in the injected IUserSession. Login stores the returned user
 * and the X-Session-Token header. Password change may replace that token. Logout records an audit
 * entry, notifies the server and then clears both. Each update method posts to the server first
 * and, when the target Id matches the current user, copies the change onto that cached user so it
 * stays in step without a reload. HasPermission decides locally from the user's IsAdmin flag and
 * its JSON permissions text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Json;
using System.Text.Json;
using System.Threading.Tasks;
using Serilog;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;

namespace JalneVik.Desktop.Services.Http
{
    public partial class AuthServiceHttp : IAuthService
    {
        private readonly HttpClient _http;
        /// <summary>
        /// Holds the current user and session token; CurrentUser and SetCurrentUser read and write
        /// it directly, so this class keeps no separate copy.
        /// </summary>
        private readonly IUserSession _userSession;
        private readonly IAuditService _auditService;
        private readonly JalneVik.Core.Interfaces.IStringLocalizer _localizer;

        public AuthServiceHttp(HttpClient http, IUserSession userSession, IAuditService auditService,
            JalneVik.Core.Interfaces.IStringLocalizer localizer)
        {
            _http = http;
            _userSession = userSession;
            _auditService = auditService;
            _localizer = localizer;
        }

        /// <summary>
        /// A NotFound status returns null instead of throwing, and an empty body also returns null
        /// without touching the session. Only a non-null user sets CurrentUser and the token; if
        /// the header is missing, the token becomes null rather than keeping an older value.
        /// </summary>
        public async Task<User?> LoginAsync(int userId, string password)
        {
            var response = await _http.PostAsJsonAsync("api/auth/login", new { userId, password }, ServerApiClient.JsonOptions);
            if (response.StatusCode == HttpStatusCode.NotFound) return null;
            await response.EnsureSuccess();
            // ContentLength is null when the length is unknown, so only an explicit zero skips
            // reading the body.
            var user = response.Content.Headers.ContentLength == 0
                ? null
                : await response.Content.ReadFromJsonAsync<User>(ServerApiClient.JsonOptions);
            if (user is not null)
            {
                SetCurrentUser(user);
                _userSession.SessionToken = response.Headers.TryGetValues("X-Session-Token", out var tokenValues)
                    ? tokenValues.FirstOrDefault()
                    : null;
            }

            return user;
        }

        public async Task<User> CreateUserAsync(string password, string fullName,
            string? jobTitle = null, bool isAdmin = false,
            Dictionary<string, bool>? permissions = null)
        {
            return await _http.PostAsync<User>("api/auth/create-user",
                new { password, fullName, jobTitle, isAdmin, permissions });
        }

        /// <summary>
        /// Unlike login, a missing token header here keeps the existing token. HasPassword is set
        /// to false when newPassword is null or empty, so clearing a password is reflected locally.
        /// </summary>
        public async Task<bool> ChangePasswordAsync(int userId, string currentPassword, string newPassword)
        {
            var response = await _http.PostAsJsonAsync("api/auth/change-password",
                new { userId, currentPassword, newPassword }, ServerApiClient.JsonOptions);
            await response.EnsureSuccess();
            var success = await response.Content.ReadFromJsonAsync<bool>(ServerApiClient.JsonOptions);
            if (success)
            {
                if (response.Headers.TryGetValues("X-Session-Token", out var tokenValues))
                    _userSession.SessionToken = tokenValues.FirstOrDefault();
                if (CurrentUser?.Id == userId)
                    CurrentUser.HasPassword = !string.IsNullOrEmpty(newPassword);
            }
            return success;
        }

        public Task<bool> ResetPasswordAsync(int userId, string newPassword)
            => _http.PostAsync<bool>("api/auth/reset-password", new { userId, newPassword });

        public async Task<bool> FullNameExistsAsync(string fullName, int? excludeUserId = null)
        {
            // The name is escaped for the query string, for example "Ana Lee" becomes "Ana%20Lee";
            // with excludeUserId 7 the URL ends in "&excludeUserId=7".
            var url = $"api/auth/full-name-exists?fullName={Uri.EscapeDataString(fullName)}";
            if (excludeUserId.HasValue)
                url += $"&excludeUserId={excludeUserId.Value}";
            return await _http.GetFromJsonAsync<bool>(url, ServerApiClient.JsonOptions);
        }

        public async Task<bool> HasAnyUserAsync()
            => await _http.GetFromJsonAsync<bool>("api/auth/has-any-user", ServerApiClient.JsonOptions);

        /// <summary>
        /// A null JSON body gives an empty list, so callers can enumerate without a null check.
        /// </summary>
        public async Task<List<User>> GetAllUsersAsync()
            => await _http.GetFromJsonAsync<List<User>>("api/auth/all-users", ServerApiClient.JsonOptions) ?? new List<User>();

        public async Task<List<User>> GetActiveUsersAsync()
            => await _http.GetFromJsonAsync<List<User>>("api/auth/active-users", ServerApiClient.JsonOptions) ?? new List<User>();

        public Task<User?> GetUserByIdAsync(int id)
            => _http.GetAsync<User>($"api/auth/{id}");

        public User? CurrentUser => _userSession.CurrentUser;

        public void SetCurrentUser(User? user) => _userSession.CurrentUser = user;

        /// <summary>
        /// The audit entry is written while the session still holds the user and token. Audit
        /// failures are logged as warnings and logout request failures are ignored, so the local
        /// user and token are cleared even when either call fails.
        /// </summary>
        public async Task Logout()
        {
            var current = CurrentUser;
            if (current is not null)
            {
                try { await _auditService.LogAsync(AuditActionType.Logout, "User", current.Id.ToString(), _localizer.Get("NameOfUser", "Logout")); }
                catch (Exception ex) { Log.Warning(ex, "Failed to record logout audit entry"); }
            }
            try { await _http.PostAsync("api/auth/logout", new StringContent(string.Empty)); } catch { }
            SetCurrentUser(null);
            _userSession.SessionToken = null;
        }

        /// <summary>
        /// Admins pass every check without reading Permissions. Otherwise Permissions is parsed as
        /// a JSON object of booleans: {"Sales":true} with key "Sales" gives true, while a missing
        /// key, a false value, JSON null, or text that fails to parse gives false.
        /// </summary>
        public bool HasPermission(User user, string permissionKey)
        {
            if (user is null) return false;
            if (user.IsAdmin) return true;
            try
            {
                var perms = JsonSerializer.Deserialize<Dictionary<string, bool>>(user.Permissions);
                return perms?.TryGetValue(permissionKey, out var val) == true && val;
            }
            catch { return false; }
        }

        public async Task UpdateUserPermissionsAsync(int userId, Dictionary<string, bool> permissions)
        {
            var response = await _http.PostAsJsonAsync("api/auth/update-permissions",
                new { userId, permissions }, ServerApiClient.JsonOptions);
            await response.EnsureSuccess();
            // The cached copy is changed only after EnsureSuccess returns, and it is stored as
            // serialized JSON so HasPermission reads the new values.
            if (CurrentUser?.Id == userId)
                CurrentUser.Permissions = JsonSerializer.Serialize(permissions);
        }

        public async Task UpdateUserProfileAsync(int userId, string fullName, string? phone, string? jobTitle)
        {
            var response = await _http.PostAsJsonAsync("api/auth/update-profile",
                new { userId, fullName, phone, jobTitle }, ServerApiClient.JsonOptions);
            await response.EnsureSuccess();
            if (CurrentUser?.Id == userId)
            {
                CurrentUser.FullName = fullName;
                CurrentUser.Phone = phone;
                CurrentUser.JobTitle = jobTitle;
            }
        }

        public async Task UpdateUserAdminStatusAsync(int userId, bool isAdmin)
        {
            var response = await _http.PostAsJsonAsync("api/auth/update-admin-status",
                new { userId, isAdmin }, ServerApiClient.JsonOptions);
            await response.EnsureSuccess();
            if (CurrentUser?.Id == userId)
                CurrentUser.IsAdmin = isAdmin;
        }

        public async Task<User> SetUserActiveStatusAsync(int userId, bool isActive)
        {
            var user = await _http.PostAsync<User>("api/auth/set-active-status",
                new { userId, isActive });
            // The cached flag is taken from the isActive argument, not from the user returned by
            // the server.
            if (CurrentUser?.Id == userId)
                CurrentUser.IsActive = isActive;
            return user!;
        }
    }
}
