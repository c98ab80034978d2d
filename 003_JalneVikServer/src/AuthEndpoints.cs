/*
 * Maps the /api/auth routes. Login runs through FailedLoginLimiter in a fixed order: TryEnter
 * before the credential check, then Failed or Succeeded, then Leave in a finally block. Only a
 * successful login or password change writes a new SessionTokenStore token into the
 * X-Session-Token response header. Logout revokes whatever token the request carries. The
 * remaining routes hand their request bodies or query values to IAuthService and return its
 * result.
 */
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Primitives;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Interfaces;

namespace JalneVik.Server;

internal static class AuthEndpoints
{
    private const string SessionHeaderName = "X-Session-Token";

    public static void Map(WebApplication app, IServiceProvider appServices)
    {
        var group = app.MapGroup("/api/auth");

        group.MapPost("/login", async (HttpContext http, LoginRequest r) =>
        {
            // When the connection has no remote IP, the key falls back to "unknown", so all such
            // callers share one limiter address.
            var address = http.Connection.RemoteIpAddress?.ToString() ?? "unknown";
            // The limiter is consulted with both the address and the requested user id. A refusal
            // returns 429 with a localized message, before LoginAsync is ever called.
            if (!FailedLoginLimiter.TryEnter(address, r.UserId))
            {
                // Too many failed attempts from this address or for this account;
                // the `finally` below releases the hold on a normal attempt.
                return Results.Json(
                    new { error = appServices.GetRequiredService<IStringLocalizer>().Get("Network_TooManyFailedLogins") },
                    statusCode: StatusCodes.Status429TooManyRequests);
            }

            JalneVik.Core.Entities.User? user;
            // Failed or Succeeded is recorded only when LoginAsync returns. Leave runs in every
            // case, so the entry taken by TryEnter is released even if LoginAsync throws.
            try
            {
                user = await appServices.GetRequiredService<IAuthService>().LoginAsync(r.UserId, r.Password);
                if (user is null)
                {
                    FailedLoginLimiter.Failed(address, r.UserId);
                }
                else
                {
                    FailedLoginLimiter.Succeeded(address, r.UserId);
                }
            }
            finally
            {
                FailedLoginLimiter.Leave(address, r.UserId);
            }

            if (user is null)
            {
                // A null user gives a bare 404 rather than an error body. By this point the
                // failure has already been counted by the limiter.
                return Results.NotFound();
            }

            // The token is issued only after the limiter bookkeeping. The user object itself goes
            // back in the response body.
            SetSessionToken(http, user.Id);
            return Results.Ok(user);
        });

        // Ends the signed-in session.
        group.MapPost("/logout", (HttpContext http) =>
        {
            // The result of TryGetValue is ignored. With no header, token is an empty StringValues
            // and is still passed to Revoke.
            http.Request.Headers.TryGetValue(SessionHeaderName, out var token);
            SessionTokenStore.Revoke(token);
            return Results.Ok();
        });

        group.MapPost("/create-user", async (CreateUserRequest r) =>
        {
            var user = await appServices.GetRequiredService<IAuthService>()
                .CreateUserAsync(r.Password, r.FullName, r.JobTitle, r.IsAdmin, r.Permissions);
            return Results.Ok(user);
        });

        group.MapPost("/change-password", async (HttpContext http, ChangePasswordRequest r) =>
        {
            var ok = await appServices.GetRequiredService<IAuthService>()
                .ChangePasswordAsync(r.UserId, r.CurrentPassword, r.NewPassword);
            // A successful change issues a fresh session token.
            if (ok)
            {
                // The new token is issued for the UserId taken from the request body, and only
                // when ChangePasswordAsync returned true.
                SetSessionToken(http, r.UserId);
            }
            return Results.Ok(ok);
        });

        group.MapPost("/reset-password", async (ResetPasswordRequest r) =>
        {
            var ok = await appServices.GetRequiredService<IAuthService>().ResetPasswordAsync(r.UserId, r.NewPassword);
            return Results.Ok(ok);
        });

        group.MapGet("/full-name-exists", async (string fullName, int? excludeUserId) =>
        {
            var exists = await appServices.GetRequiredService<IAuthService>().FullNameExistsAsync(fullName, excludeUserId);
            return Results.Ok(exists);
        });

        group.MapGet("/has-any-user", async () =>
        {
            var any = await appServices.GetRequiredService<IAuthService>().HasAnyUserAsync();
            return Results.Ok(any);
        });

        group.MapGet("/all-users", async () =>
        {
            var users = await appServices.GetRequiredService<IAuthService>().GetAllUsersAsync();
            return Results.Ok(users);
        });

        group.MapGet("/active-users", async () =>
        {
            var users = await appServices.GetRequiredService<IAuthService>().GetActiveUsersAsync();
            return Results.Ok(users);
        });

        // The {id:int} constraint matches only integer segments, so requests such as /all-users or
        // /active-users never bind to this handler.
        group.MapGet("/{id:int}", async (int id) =>
        {
            var user = await appServices.GetRequiredService<IAuthService>().GetUserByIdAsync(id);
            return user is null ? Results.NotFound() : Results.Ok(user);
        });

        // Roles & Permissions.
        group.MapPost("/update-permissions", async (UpdatePermissionsRequest r) =>
        {
            await appServices.GetRequiredService<IAuthService>().UpdateUserPermissionsAsync(r.UserId, r.Permissions);
            return Results.Ok();
        });

        // Manage Users - change a user's name / phone / job title.
        group.MapPost("/update-profile", async (UpdateProfileRequest r) =>
        {
            await appServices.GetRequiredService<IAuthService>().UpdateUserProfileAsync(r.UserId, r.FullName, r.Phone, r.JobTitle);
            return Results.Ok();
        });

        // Change a user's admin status, or enable/disable an account.
        group.MapPost("/update-admin-status", async (UpdateAdminStatusRequest r) =>
        {
            await appServices.GetRequiredService<IAuthService>().UpdateUserAdminStatusAsync(r.UserId, r.IsAdmin);
            return Results.Ok();
        });

        group.MapPost("/set-active-status", async (SetActiveStatusRequest r) =>
        {
            var user = await appServices.GetRequiredService<IAuthService>().SetUserActiveStatusAsync(r.UserId, r.IsActive);
            // A null result from SetUserActiveStatusAsync becomes 404. Otherwise the updated user
            // is returned.
            return user is null ? Results.NotFound() : Results.Ok(user);
        });
    }

    /// <summary>
    /// Issues the session token a signed-in caller must send on every API request.
    /// The header travels with login and re-issuance.
    /// </summary>
    private static void SetSessionToken(HttpContext http, int userId)
    {
        // Each call asks the store for a fresh token and overwrites any X-Session-Token value
        // already set on this response.
        http.Response.Headers[SessionHeaderName] = SessionTokenStore.IssueToken(userId);
    }
}

// Body of POST /api/auth/login.
internal record LoginRequest(int UserId, string Password);
