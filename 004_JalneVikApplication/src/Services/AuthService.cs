/*
 * Manages user accounts and the signed-in user. Login checks a BCrypt hash. Each account change
 * (create, password change or reset, permissions, profile, admin flag, active flag) opens its own
 * database context from the factory. Most writes run in an explicit transaction that is committed
 * before the audit entry is written and before the in-memory session user is patched, so a failure
 * after commit is rethrown without a rollback. The signed-in user is held by the injected
 * IUserSession: the guards read it, and several mutators copy changed fields onto it when the
 * edited user is the current one. Password writes and deactivation call
 * UserSession.RevokeUserSessions after commit, and permissions are stored as a JSON object of key
 * to bool that HasPermission parses on each call.
 */
using System.Text.Json;
using BCrypt.Net;
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

/// <summary>
/// The primary-constructor parameters are copied into the readonly fields below, and all members
/// use those fields.
/// </summary>
public class AuthService(
    IDbContextFactory<JalneVikDbContext> contextFactory,
    IUserSession userSession,
    IAuditService auditService,
    IValidator<string> passwordValidator,
    IValidator<User> userValidator,
    IStringLocalizer localizer) : IAuthService
{
    private readonly IStringLocalizer _localizer = localizer;
    private readonly IDbContextFactory<JalneVikDbContext> _contextFactory = contextFactory;
    private readonly IUserSession _userSession = userSession;
    private readonly IAuditService _auditService = auditService;
    private readonly IValidator<string> _passwordValidator = passwordValidator;
    private readonly IValidator<User> _userValidator = userValidator;

    /// <summary>
    /// Reads through to the session on every access, so the guards below see whichever user the
    /// session holds when they run.
    /// </summary>
    public User? CurrentUser => _userSession.CurrentUser;

    /// <summary>
    /// Returns null for an unknown id, an inactive user or a wrong password, and writes a
    /// LoginFailed audit entry for each. These failures use LogExplicitAsync, which takes the actor
    /// id and name as arguments.
    /// </summary>
    public async Task<User?> LoginAsync(int userId, string password)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();

        // Only active users match, and the entity is tracked, so the LastLoginAt change below is
        // saved by this same context.
        var user = await context.Users.FirstOrDefaultAsync(u => u.Id == userId && u.IsActive);
        if (user == null)
        {
            // Distinguish unknown users from inactive ones in the audit log
            var existingUser = await context.Users.AsNoTracking().FirstOrDefaultAsync(u => u.Id == userId);
            // For an unknown id the actor id is null and the name is "System". For an inactive
            // user the real id and full name are recorded.
            await _auditService.LogExplicitAsync(existingUser?.Id, existingUser?.FullName ?? "System", AuditActionType.LoginFailed, AuditEntities.User, userId.ToString(),
                existingUser == null
                    ? $"Failed login attempt: User ID {userId} not found"
                    : "Failed login attempt: inactive user " + existingUser.FullName);
            return null;
        }

        // A user whose stored hash is null or empty is let in with any password, including an
        // empty one. When a hash exists, an empty password fails without calling Verify. Example:
        // hash "" and password "x" makes the condition false, so login proceeds.
        if (!string.IsNullOrEmpty(user.PasswordHash) && (string.IsNullOrEmpty(password) || !BCrypt.Net.BCrypt.Verify(password, user.PasswordHash)))
        {
            await _auditService.LogExplicitAsync(user.Id, user.FullName, AuditActionType.LoginFailed, AuditEntities.User, user.Id.ToString(), $"Invalid password for user {user.FullName}");
            return null;
        }

        // The save happens before the session is set, so if SaveChangesAsync throws, no one is
        // signed in.
        user.LastLoginAt = DateTime.UtcNow;
        await context.SaveChangesAsync();
        
        // The session is set before the success entry is written with LogAsync, which, unlike the
        // failure paths, takes no actor arguments.
        SetCurrentUser(user);

        await _auditService.LogAsync(AuditActionType.Login, AuditEntities.User, user.Id.ToString(), _localizer.Get(SResource.LoginSuccess, SResource.User));
        return user;
    }

    /// <summary>Create a new user. Password is optional — blank password allows login with just the user ID.</summary>
    public async Task<User> CreateUserAsync(
        string password,
        string fullName,
        string? jobTitle = null,
        bool isAdmin = false,
        Dictionary<string, bool>? permissions = null)
    {
        // Guard: verify current user is admin
        if (await HasAnyUserAsync())
        {
            // The admin guard applies only once any user exists, active or not. With an empty
            // Users table, the first account can be created with nobody signed in.
            if (CurrentUser?.IsAdmin != true || !CurrentUser.IsActive)
                throw new UnauthorizedAccessException(_localizer.Get(SResource.Unauthorized));
        }

        // Validate password only if provided
        if (!string.IsNullOrEmpty(password))
        {
            // Validation runs only for a non-empty password. An empty password skips it and leaves
            // the hash empty, which LoginAsync treats as having no password.
            var passwordValidation = await _passwordValidator.ValidateAsync(password);
            if (!passwordValidation.IsValid)
                throw new FluentValidation.ValidationException(passwordValidation.Errors);
        }
        
        // Prevent duplicate names
        if (await FullNameExistsAsync(fullName))
            throw new Exception(_localizer.Get(SResource.UserAddExistsError));
            
        // Hash password in background thread (only if provided)
        string passwordHash = string.Empty;
        // BCrypt hashing with work factor 10 runs on the thread pool through Task.Run, and it
        // happens before the context and transaction are opened.
        if (!string.IsNullOrEmpty(password))
        {
            passwordHash = await Task.Run(() => BCrypt.Net.BCrypt.HashPassword(password, 10));
        }

        // The permissions JSON depends on the inputs. An admin gets every permission enabled and
        // the supplied dictionary is ignored. A non-admin gets the supplied dictionary serialized,
        // or all permissions disabled when none is given.
        var user = new User
        {
            PasswordHash = passwordHash,
            FullName = fullName,
            JobTitle = jobTitle,
            IsAdmin = isAdmin,
            Permissions = isAdmin ? WellKnownPermissions.AllEnabledJson()
                        : permissions != null ? JsonSerializer.Serialize(permissions)
                        : WellKnownPermissions.AllDisabledJson(),
            CreatedAt = DateTime.UtcNow
        };

        await using var context = await _contextFactory.CreateDbContextAsync();
        
        await using var transaction = await context.Database.BeginTransactionAsync();
        // Tracks whether the commit has happened, so the catch block rolls back only failures from
        // before the commit, not ones from the audit call.
        var committed = false;
        try
        {
            context.Users.Add(user);
            await context.SaveChangesAsync();

            // The commit comes before auditing. An exception from the audit call still reaches the
            // caller, but the user row stays saved.
            await transaction.CommitAsync();
            committed = true;

            // The snapshot leaves out PasswordHash. user.Id holds the key assigned by
            // SaveChangesAsync.
            var snapshotData = JsonSerializer.Serialize(new { user.FullName, user.JobTitle, user.IsAdmin, user.Permissions, user.CreatedAt });

            await _auditService.LogAsync(AuditActionType.UserCreated, AuditEntities.User, user.Id.ToString(), string.Format(_localizer.Get(SResource.UserCreatedSuccess, SResource.User), user.FullName), null, snapshotData);
            
            return user;
        }
        catch
        {
            // Rolls back only when the commit was not reached, and then rethrows the original
            // exception.
            if (!committed)
                await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>Changes password after verifying current password. Used by user themselves.</summary>
    public async Task<bool> ChangePasswordAsync(int userId, string currentPassword, string newPassword)
    {
        // Guard: only the user themselves can change their password
        if (CurrentUser == null || !CurrentUser.IsActive || CurrentUser.Id != userId)
            throw new UnauthorizedAccessException(_localizer.Get(SResource.Unauthorized));

        // An empty new password skips validation and is stored as an empty hash, after which
        // LoginAsync accepts any password for this user.
        if (!string.IsNullOrEmpty(newPassword))
        {
            var passwordValidation = await _passwordValidator.ValidateAsync(newPassword);
            if (!passwordValidation.IsValid)
                throw new FluentValidation.ValidationException(passwordValidation.Errors);
        }

        await using var context = await _contextFactory.CreateDbContextAsync();
        
        await using var transaction = await context.Database.BeginTransactionAsync();
        var committed = false;
        try
        {
            // FindAsync returns a tracked entity, so assigning PasswordHash below is enough for
            // SaveChangesAsync to write it.
            var user = await context.Users.FindAsync(userId);
            // Returning inside the try leaves the transaction uncommitted; await using disposes it
            // when the method exits.
            if (user == null) return false;

            // Verify current password
            bool currentPasswordValid = string.IsNullOrEmpty(user.PasswordHash)
                ? string.IsNullOrEmpty(currentPassword)
                : !string.IsNullOrEmpty(currentPassword) &&
                  await Task.Run(() => BCrypt.Net.BCrypt.Verify(currentPassword, user.PasswordHash));
            // The check above works in two ways. If the stored hash is empty, only an empty
            // currentPassword passes. If a hash is stored, currentPassword must be non-empty and
            // match through BCrypt.Verify, which runs on the thread pool.
            if (!currentPasswordValid)
                return false;

            // Hash new password
            string newPasswordHash = string.Empty;
            if (!string.IsNullOrEmpty(newPassword))
            {
                // Same hashing as in CreateUserAsync: work factor 10 on the thread pool.
                newPasswordHash = await Task.Run(() => BCrypt.Net.BCrypt.HashPassword(newPassword, 10));
            }

            user.PasswordHash = newPasswordHash;
            await context.SaveChangesAsync();
            
            await transaction.CommitAsync();
            committed = true;

            // Called after the commit, on the static UserSession type rather than the injected
            // session.
            UserSession.RevokeUserSessions(userId);

            // Keeps the session's copy of the hash in line with the stored one, so the next call
            // compares against the new value.
            if (CurrentUser?.Id == userId)
                CurrentUser.PasswordHash = newPasswordHash;

            await _auditService.LogAsync(AuditActionType.UserUpdated, AuditEntities.User, user.Id.ToString(), string.Format(_localizer.Get(SResource.PasswordChangedSuccess, SResource.User), user.FullName));
            
            return true;
        }
        catch
        {
            if (!committed)
                await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>Admin resets another user's password without needing their current password.</summary>
    public async Task<bool> ResetPasswordAsync(int userId, string newPassword)
    {
        // Guard: only admins can reset passwords
        if (CurrentUser?.IsAdmin != true)
            throw new UnauthorizedAccessException(_localizer.Get(SResource.Unauthorized));

        // Unlike ChangePasswordAsync, no current password is needed. An empty new password clears
        // the hash, in the same way.
        if (!string.IsNullOrEmpty(newPassword))
        {
            var passwordValidation = await _passwordValidator.ValidateAsync(newPassword);
            if (!passwordValidation.IsValid)
                throw new FluentValidation.ValidationException(passwordValidation.Errors);
        }

        await using var context = await _contextFactory.CreateDbContextAsync();
        
        await using var transaction = await context.Database.BeginTransactionAsync();
        var committed = false;
        try
        {
            // The target can be any user, active or not, and FindAsync returns a tracked entity.
            var user = await context.Users.FindAsync(userId);
            if (user == null) return false;

            // Hash new password
            string newPasswordHash = string.Empty;
            if (!string.IsNullOrEmpty(newPassword))
            {
                newPasswordHash = await Task.Run(() => BCrypt.Net.BCrypt.HashPassword(newPassword, 10));
            }

            user.PasswordHash = newPasswordHash;
            await context.SaveChangesAsync();
            
            await transaction.CommitAsync();
            committed = true;

            // Sessions are revoked after the commit. This method does not touch the session's copy
            // of the user's hash.
            UserSession.RevokeUserSessions(userId);

            await _auditService.LogAsync(AuditActionType.UserUpdated, AuditEntities.User, user.Id.ToString(), string.Format(_localizer.Get(SResource.PasswordResetSuccess, SResource.User), user.FullName));
            
            return true;
        }
        catch
        {
            if (!committed)
                await transaction.RollbackAsync();
            throw;
        }
    }
    /// <summary>Checks if a user with the given name already exists (case-insensitive).</summary>
    public async Task<bool> FullNameExistsAsync(string fullName, int? excludeUserId = null)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // Both sides are lowercased, so "Ana" matches an existing "ANA". excludeUserId skips one
        // row, so a user's own name does not count as a duplicate. CreateUserAsync calls this
        // without it.
        return await context.Users.AnyAsync(u => 
            u.FullName.ToLower() == fullName.ToLower() && 
            (!excludeUserId.HasValue || u.Id != excludeUserId.Value));
    }
    /// <summary>Returns true if at least one user exists in the system.</summary>
    public async Task<bool> HasAnyUserAsync()
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // Counts every row, inactive users included. CreateUserAsync uses the result to decide
        // whether its admin guard applies.
        return await context.Users.AnyAsync();
    }
    /// <summary>
    /// Returns all users ordered by full name. Used by the admin user management screen.
    /// </summary>
    public async Task<List<User>> GetAllUsersAsync()
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // AsNoTracking returns detached entities from a context disposed on return, so edits to
        // them are not saved.
        return await context.Users
            .AsNoTracking()
            .OrderBy(u => u.FullName)
            .ToListAsync();
    }
    /// <summary>
    /// Returns only active users ordered by full name. Used by login and user selector screens.
    /// </summary>
    public async Task<List<User>> GetActiveUsersAsync()
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // Same as GetAllUsersAsync, but filtered to IsActive users.
        return await context.Users
            .AsNoTracking()
            .Where(u => u.IsActive)
            .OrderBy(u => u.FullName)
            .ToListAsync();
    }
    /// <summary>
    /// Returns a single user by ID or null if not found.
    /// </summary>
    public async Task<User?> GetUserByIdAsync(int id)
    {
        await using var context = await _contextFactory.CreateDbContextAsync();
        // Inactive users are returned too; null only when no row has that id.
        return await context.Users
            .AsNoTracking()
            .FirstOrDefaultAsync(u => u.Id == id);
    }

    /// <summary>
    /// Only replaces the session user. It does no database work and writes no audit entry.
    /// LoginAsync calls it after verification, and Logout passes null.
    /// </summary>
    public void SetCurrentUser(User user)
    {
        _userSession.CurrentUser = user;
    }

    public async Task Logout()
    {
        // The user is captured and audited before the session is cleared. If LogAsync throws,
        // SetCurrentUser is not reached and the user stays signed in.
        var user = CurrentUser;
        if (user != null)
        {
            await _auditService.LogAsync(AuditActionType.Logout, AuditEntities.User, user.Id.ToString(), _localizer.Get(SResource.LogoutSuccess, SResource.User));
        }
        
        SetCurrentUser(null!);
    }

    /// <summary>
    /// Checks whether the given user has the specified permission key.
    /// Admins always have full access. Regular users are checked against their JSON Permissions.
    /// </summary>
    public bool HasPermission(User? user, string permissionKey)
    {
        // A null user never has a permission. Admins return true before their JSON is read, so the
        // stored JSON never limits an admin.
        if (user == null) return false;
        if (user.IsAdmin) return true;

        try
        {
            // Keys are compared case-sensitively. A missing key or a false value gives false.
            // Example: Permissions {"A":true} gives true for "A" and false for "a" or "B".
            var dict = JsonSerializer.Deserialize<Dictionary<string, bool>>(user.Permissions);
            return dict != null && dict.TryGetValue(permissionKey, out bool val) && val;
        }
        catch
        {
            // Malformed JSON, and a null Permissions string (Deserialize throws on null), both
            // count as no permission.
            return false;
        }
    }

    /// <summary>Updates the permissions JSON blob for a specific user. Admin only.</summary>
    public async Task UpdateUserPermissionsAsync(int userId, Dictionary<string, bool> permissions)
    {
        // The caller must be an admin; the target's own IsAdmin flag is not checked.
        if (CurrentUser?.IsAdmin != true)
            throw new UnauthorizedAccessException(_localizer.Get(SResource.Unauthorized));

        await using var context = await _contextFactory.CreateDbContextAsync();
        
        await using var transaction = await context.Database.BeginTransactionAsync();
        var committed = false;
        try
        {
            var user = await context.Users.FindAsync(userId);
            // An unknown id returns silently, with no audit entry.
            if (user == null) return;

            var oldVal = user.Permissions;
            // Replaces the whole blob. Any key left out of the dictionary is gone afterwards, and
            // HasPermission reports false for it.
            user.Permissions = JsonSerializer.Serialize(permissions);
            await context.SaveChangesAsync();

            await transaction.CommitAsync();
            committed = true;

            // The old and new values are already JSON strings, so each is wrapped as a string
            // property and appears escaped inside the audit data.
            var oldPerms = JsonSerializer.Serialize(new { Permissions = oldVal });
            var newPerms = JsonSerializer.Serialize(new { Permissions = user.Permissions });
            await _auditService.LogAsync(AuditActionType.PermissionsChanged, AuditEntities.User, user.Id.ToString(),
                string.Format(_localizer.Get(SResource.UserPermissionsUpdatedSuccess, SResource.User), user.FullName), oldPerms, newPerms);

            // Refresh CurrentUser if editing self
            if (CurrentUser?.Id == userId)
                CurrentUser.Permissions = user.Permissions;
        }
        catch
        {
            if (!committed)
                await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>Updates profile fields for a specific user. Admin or self can update.</summary>
    public async Task UpdateUserProfileAsync(int userId, string fullName, string phone, string jobTitle)
    {
        // An admin may edit anyone; anyone else may edit only their own profile. The new fullName
        // is not checked with FullNameExistsAsync here.
        if (CurrentUser == null || (!CurrentUser.IsAdmin && CurrentUser.Id != userId))
            throw new UnauthorizedAccessException(_localizer.Get(SResource.Unauthorized));

        await using var context = await _contextFactory.CreateDbContextAsync();
        
        await using var transaction = await context.Database.BeginTransactionAsync();
        var committed = false;
        try
        {
            var user = await context.Users.FindAsync(userId);
            if (user == null) return;

            // A detached User that holds only the three fields about to change. It is never added
            // to the context and only feeds the change comparison below.
            var oldVal = new User { FullName = user.FullName, Phone = user.Phone, JobTitle = user.JobTitle };

            user.FullName = fullName;
            user.Phone = phone;
            user.JobTitle = jobTitle;
            await context.SaveChangesAsync();

            await transaction.CommitAsync();
            committed = true;

            // AuditHelper.GetChanges compares the snapshot with the updated entity and returns the
            // old and new data for the audit entry.
            var (oldData, newData) = JalneVik.Application.Helpers.AuditHelper.GetChanges(oldVal, user);
            await _auditService.LogAsync(AuditActionType.UserUpdated, AuditEntities.User, user.Id.ToString(),
                string.Format(_localizer.Get(SResource.UserProfileUpdatedSuccess, SResource.User), user.FullName), oldData, newData);

            // Refresh CurrentUser cache
            if (CurrentUser?.Id == userId)
            {
                // Copies the new values onto the session user so screens reading CurrentUser show
                // them without reloading.
                CurrentUser.FullName = fullName;
                CurrentUser.Phone = phone;
                CurrentUser.JobTitle = jobTitle;
            }
        }
        catch
        {
            if (!committed)
                await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>Sets or revokes admin status for a specific user. Admin only.</summary>
    public async Task UpdateUserAdminStatusAsync(int userId, bool isAdmin)
    {
        if (CurrentUser?.IsAdmin != true)
            throw new UnauthorizedAccessException(_localizer.Get(SResource.Unauthorized));

        await using var context = await _contextFactory.CreateDbContextAsync();
        
        await using var transaction = await context.Database.BeginTransactionAsync();
        var committed = false;
        try
        {
            var user = await context.Users.FindAsync(userId);
            if (user == null) return;

            // Prevent removing the last active admin
            if (!isAdmin && user.IsAdmin)
            {
                // Counts the other active admins. Example: admins A (active) and B (inactive).
                // Demoting A counts 0 and throws, and the catch block rolls the transaction back.
                var activeAdminCount = await context.Users
                    .CountAsync(u => u.IsAdmin && u.IsActive && u.Id != userId);
                if (activeAdminCount == 0)
                    throw new InvalidOperationException(_localizer.Get(SResource.LastAdminProtected));
            }

            // The change is audited as PermissionsChanged with small JSON objects holding the old
            // and new IsAdmin values.
            var oldVal = user.IsAdmin;
            user.IsAdmin = isAdmin;
            await context.SaveChangesAsync();

            await transaction.CommitAsync();
            committed = true;

            var oldAdmin = JsonSerializer.Serialize(new { IsAdmin = oldVal });
            var newAdmin = JsonSerializer.Serialize(new { IsAdmin = isAdmin });
            await _auditService.LogAsync(AuditActionType.PermissionsChanged, AuditEntities.User, user.Id.ToString(),
                string.Format(_localizer.Get(SResource.UserPermissionsUpdatedSuccess, SResource.User), user.FullName), oldAdmin, newAdmin);

            // Keep CurrentUser in-sync if modifying self
            if (CurrentUser?.Id == userId)
                CurrentUser.IsAdmin = isAdmin;
        }
        catch
        {
            if (!committed)
                await transaction.RollbackAsync();
            throw;
        }
    }

    /// <summary>Sets or revokes active status for a specific user. Admin only.
    /// Revoking active status without permanently removing a user.
    /// Returns the updated user, or null if not found. Throws if the operation would deactivate the last active admin.</summary>
    public async Task<User?> SetUserActiveStatusAsync(int userId, bool isActive)
    {
        if (CurrentUser?.IsAdmin != true)
            throw new UnauthorizedAccessException(_localizer.Get(SResource.Unauthorized));

        await using var context = await _contextFactory.CreateDbContextAsync();

        await using var transaction = await context.Database.BeginTransactionAsync();
        var committed = false;
        try
        {
            var user = await context.Users.FindAsync(userId);
            if (user == null) return null;

            // Prevent the last active admin from being deactivated
            if (!isActive && user.IsAdmin && user.IsActive)
            {
                // Same last-admin rule as the demotion check, but it applies only when an active
                // admin is being deactivated. Deactivating an admin who is already inactive skips
                // it.
                var activeAdminCount = await context.Users.CountAsync(u => u.IsAdmin && u.IsActive && u.Id != userId);
                if (activeAdminCount == 0)
                    throw new InvalidOperationException(_localizer.Get(SResource.LastAdminDeactivationProtected));
            }

            var oldVal = user.IsActive;
            user.IsActive = isActive;
            await context.SaveChangesAsync();

            await transaction.CommitAsync();
            committed = true;

            // Sessions are revoked only on deactivation. Reactivating a user leaves sessions
            // untouched.
            if (!isActive)
                UserSession.RevokeUserSessions(userId);

            var oldData = JsonSerializer.Serialize(new { IsActive = oldVal });
            var newData = JsonSerializer.Serialize(new { IsActive = isActive });
            await _auditService.LogAsync(AuditActionType.UserUpdated, AuditEntities.User, user.Id.ToString(),
                string.Format(_localizer.Get(SResource.UserStatusUpdatedSuccess, SResource.User), user.FullName), oldData, newData);

            // Keeps the session user's flag in line with the stored value when admins change their
            // own status.
            if (CurrentUser?.Id == userId)
                CurrentUser.IsActive = isActive;

            // The returned entity belongs to a context that is disposed on return, so later edits
            // to it are not saved.
            return user;
        }
        catch
        {
            if (!committed)
                await transaction.RollbackAsync();
            throw;
        }
    }
}
