/*
 * Maps HTTP endpoints under /api/auth, each of which resolves IAuthService and returns its result
 * as a 200 response or as 404. Login is the only endpoint that issues a session token: the token
 * goes to SessionTokenStore and back to the client in the X-Session-Token response header. Logout
 * reads that same header and revokes the token. Request bodies and query values are bound by
 * minimal-API parameter binding and passed unchanged to the service.
 */
using JalneVik.Application.Interfaces;

namespace JalneVik.Server;

/// <summary>
/// Minimal-API endpoints that expose <see cref="IAuthService"/> over HTTP.
/// </summary>
internal static class AuthEndpoints
{
    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        // Resolves the service from appServices every time a handler runs, not from the request's
        // own services; GetRequiredService throws if IAuthService is not registered.
        IAuthService GetAuthService()
            => appServices.GetRequiredService<IAuthService>();

        // Each route below gets this prefix, so "/login" is served at /api/auth/login.
        var group = app.MapGroup("/api/auth");

        // POST /api/auth/login
        group.MapPost("/login", async (HttpContext http, LoginRequest r) =>
        {
            var user = await GetAuthService().LoginAsync(r.UserId, r.Password);
            // A null user from LoginAsync ends the request with 404, and no token is issued.
            if (user is null) return Results.NotFound();

            // The token is bound to user.Id, and clients must send it back in the X-Session-Token
            // request header that logout reads.
            var sessionToken = SessionTokenStore.IssueToken(user.Id);
            http.Response.Headers["X-Session-Token"] = sessionToken;
            return Results.Ok(user);
        });

        // POST /api/auth/logout
        group.MapPost("/logout", (HttpContext http) =>
        {
            // The result of TryGetValue is not checked, so Revoke runs and 200 is returned even
            // when the header is absent.
            http.Request.Headers.TryGetValue("X-Session-Token", out var token);
            SessionTokenStore.Revoke(token);
            return Results.Ok();
        });

        // POST /api/auth/create-user
        group.MapPost("/create-user", async (CreateUserRequest r) =>
        {
            // IsAdmin and Permissions come straight from the request body.
            var user = await GetAuthService().CreateUserAsync(r.Password, r.FullName, r.JobTitle, r.IsAdmin, r.Permissions);
            return Results.Ok(user);
        });

        // POST /api/auth/change-password
        group.MapPost("/change-password", async (ChangePasswordRequest r) =>
        {
            var result = await GetAuthService().ChangePasswordAsync(r.UserId, r.CurrentPassword, r.NewPassword);
            return Results.Ok(result);
        });

        // POST /api/auth/reset-password
        group.MapPost("/reset-password", async (ResetPasswordRequest r) =>
        {
            var result = await GetAuthService().ResetPasswordAsync(r.UserId, r.NewPassword);
            return Results.Ok(result);
        });

        // GET /api/auth/full-name-exists
        group.MapGet("/full-name-exists", async (string fullName, int? excludeUserId) =>
        {
            // Both values bind from the query string, and excludeUserId is null when it is
            // omitted.
            var exists = await GetAuthService().FullNameExistsAsync(fullName, excludeUserId);
            return Results.Ok(exists);
        });

        // GET /api/auth/has-any-user
        group.MapGet("/has-any-user", async () =>
        {
            var hasUsers = await GetAuthService().HasAnyUserAsync();
            return Results.Ok(hasUsers);
        });

        // GET /api/auth/all-users
        group.MapGet("/all-users", async () =>
        {
            var users = await GetAuthService().GetAllUsersAsync();
            return Results.Ok(users);
        });

        // GET /api/auth/active-users
        group.MapGet("/active-users", async () =>
        {
            var users = await GetAuthService().GetActiveUsersAsync();
            return Results.Ok(users);
        });

        // GET /api/auth/{id}
        group.MapGet("/{id:int}", async (int id) =>
        {
            var user = await GetAuthService().GetUserByIdAsync(id);
            return user is null ? Results.NotFound() : Results.Ok(user);
        });

        // POST /api/auth/update-permissions
        group.MapPost("/update-permissions", async (UpdatePermissionsRequest r) =>
        {
            // Returns 200 with no body once the call completes, and any exception from the service
            // propagates.
            await GetAuthService().UpdateUserPermissionsAsync(r.UserId, r.Permissions);
            return Results.Ok();
        });

        // POST /api/auth/update-profile
        group.MapPost("/update-profile", async (UpdateProfileRequest r) =>
        {
            await GetAuthService().UpdateUserProfileAsync(r.UserId, r.FullName, r.Phone, r.JobTitle);
            return Results.Ok();
        });

        // POST /api/auth/update-admin-status
        group.MapPost("/update-admin-status", async (UpdateAdminStatusRequest r) =>
        {
            await GetAuthService().UpdateUserAdminStatusAsync(r.UserId, r.IsAdmin);
            return Results.Ok();
        });

        // POST /api/auth/set-active-status
        group.MapPost("/set-active-status", async (SetActiveStatusRequest r) =>
        {
            var user = await GetAuthService().SetUserActiveStatusAsync(r.UserId, r.IsActive);
            // Unlike the other update endpoints, this one returns the user it gets back, or 404
            // when that is null.
            return user is null ? Results.NotFound() : Results.Ok(user);
        });
    }
}
