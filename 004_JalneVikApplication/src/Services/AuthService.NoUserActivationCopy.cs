/*
 * Manages user accounts and the logged-in session: login and logout, account creation, password
 * change and reset, and updates to profile, permissions and admin flag. Each database method opens
 * its own short-lived context from the factory, and each write wraps its save in an explicit
 * transaction. Passwords are stored as BCrypt hashes, and an empty hash marks an account with no
 * password. After a successful write, each method records an audit entry. When the edited user is
 * the one held in the session, the method also copies the new values onto that session object.
 */
using FluentValidation;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Infrastructure.Data;
using System.Text.Json;

namespace JalneVik.Application.Services
{
    public class AuthService : IAuthService
    {
        private readonly IStringLocalizer _localizer;
        /// <summary>
        /// A fresh context is created per call, so no entity tracking or connection state carries
        /// over between methods.
        /// </summary>
        private readonly IDbContextFactory<JalneVikDbContext> _contextFactory;
        /// <summary>
        /// Holds the logged-in user shared with the rest of the application; SetCurrentUser and
        /// Logout replace it, and the update methods mutate it in place.
        /// </summary>
        private readonly IUserSession _userSession;
        private readonly IAuditService _auditService;
        private readonly IValidator<string> _passwordValidator;
        private readonly IValidator<User> _userValidator;

        public User? CurrentUser => _userSession.CurrentUser;

        public AuthService(
            IDbContextFactory<JalneVikDbContext> contextFactory,
            IUserSession userSession,
            IAuditService auditService,
            IValidator<string> passwordValidator,
            IValidator<User> userValidator,
            IStringLocalizer localizer)
        {
            _localizer = localizer;
            _contextFactory = contextFactory;
            _userSession = userSession;
            _auditService = auditService;
            _passwordValidator = passwordValidator;
            _userValidator = userValidator;
        }

        /// <summary>
        /// Returns null for an unknown id, an inactive user or a wrong password alike, so the
        /// caller cannot tell these cases apart.
        /// </summary>
        public async Task<User?> LoginAsync(int userId, string password)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            var user = await context.Users.FirstOrDefaultAsync(u => u.Id == userId && u.IsActive);

            if (user == null) return null;

            // If user has no password, allow login. Otherwise verify.
            if (!string.IsNullOrEmpty(user.PasswordHash))
            {
                // An empty password is rejected before Verify is called, so a protected account
                // never reaches the hash check with empty input.
                if (string.IsNullOrEmpty(password) || !BCrypt.Net.BCrypt.Verify(password, user.PasswordHash))
                {
                    return null;
                }
            }

            // The login time is saved before the session is set, so a failing save leaves no user
            // logged in.
            user.LastLoginAt = DateTime.UtcNow;
            await context.SaveChangesAsync();
            
            SetCurrentUser(user);
            await _auditService.LogAsync(AuditActionType.Login, "User", user.Id.ToString(), _localizer.Get("Auth_Legacy_138"));
            
            return user;
        }

        /// <summary>
        /// An empty password skips validation and hashing and stores an empty hash, which
        /// LoginAsync then treats as a passwordless account.
        /// </summary>
        public async Task<User> CreateUserAsync(string password, string fullName, string? jobTitle = null, bool isAdmin = false, Dictionary<string, bool>? permissions = null)
        {
             // Validation
             if (!string.IsNullOrEmpty(password))
             {
                 var passwordValidation = await _passwordValidator.ValidateAsync(password);
                 if (!passwordValidation.IsValid) throw new ValidationException(passwordValidation.Errors);
             }

             // The name check runs on its own context before the transaction opens, and compares
             // names case-insensitively through FullNameExistsAsync.
             if (await FullNameExistsAsync(fullName)) throw new Exception(_localizer.Get("Auth_Legacy_139"));

             // Pre-calculate hash to minimize transaction time
             string hash = string.Empty;
             if (!string.IsNullOrEmpty(password))
             {
                 // BCrypt with work factor 10 performs 2^10 key-expansion rounds, and Task.Run
                 // moves that CPU-bound work off the calling thread.
                 hash = await Task.Run(() => BCrypt.Net.BCrypt.HashPassword(password, 10));
             }

            var user = new User
            {
                PasswordHash = hash,
                FullName = fullName,
                JobTitle = jobTitle,
                IsAdmin = isAdmin,
                Permissions = isAdmin ? "{\"all\": true}" : 
                              (permissions != null ? JsonSerializer.Serialize(permissions) : "{}"),
                CreatedAt = DateTime.UtcNow
            };

            using var context = await _contextFactory.CreateDbContextAsync();
            using var transaction = await context.Database.BeginTransactionAsync();
            try
            {
                context.Users.Add(user);
                await context.SaveChangesAsync();
                await transaction.CommitAsync();

                // The audit detail is built after the save, so it reflects the values that were
                // actually stored.
                var details = JsonSerializer.Serialize(new
                {
                    FullName = user.FullName,
                    JobTitle = user.JobTitle,
                    IsAdmin = user.IsAdmin,
                    Permissions = user.Permissions,
                    CreatedAt = user.CreatedAt
                });
                await _auditService.LogAsync(AuditActionType.UserCreated, "User", user.Id.ToString(), string.Format(_localizer.Get("Auth_Legacy_140"), user.FullName), null, details);

                return user;
            }
            catch (Exception)
            {
                await transaction.RollbackAsync();
                throw;
            }
        }

        /// <summary>
        /// Returns false when the user does not exist or the current password does not match, and
        /// throws when the new password fails validation.
        /// </summary>
        public async Task<bool> ChangePasswordAsync(int userId, string currentPassword, string newPassword)
        {
            // Validate new password
            if (!string.IsNullOrEmpty(newPassword))
            {
                var passwordValidation = await _passwordValidator.ValidateAsync(newPassword);
                if (!passwordValidation.IsValid) throw new ValidationException(passwordValidation.Errors);
            }

            using var context = await _contextFactory.CreateDbContextAsync();
            using var transaction = await context.Database.BeginTransactionAsync();
            try
            {
                var user = await context.Users.FindAsync(userId);
                // Returning here leaves the transaction uncommitted, and disposing it at the end
                // of the method discards it.
                if (user == null) return false;

                bool isValid = false;
                // An account without a hash accepts only an empty current password, and a hashed
                // account needs a non-empty password that verifies.
                if (string.IsNullOrEmpty(user.PasswordHash))
                {
                    // If no password, current password must be empty
                    isValid = string.IsNullOrEmpty(currentPassword);
                }
                else
                {
                    // Verify current password if needed
                    isValid = !string.IsNullOrEmpty(currentPassword) && 
                               await Task.Run(() => BCrypt.Net.BCrypt.Verify(currentPassword, user.PasswordHash));
                }

                if (!isValid)
                {
                    return false;
                }

                string newHash = string.Empty;
                if (!string.IsNullOrEmpty(newPassword))
                {
                    newHash = await Task.Run(() => BCrypt.Net.BCrypt.HashPassword(newPassword, 10));
                }

                // An empty newPassword stores an empty hash and turns the account into a
                // passwordless one.
                user.PasswordHash = newHash;
                
                await context.SaveChangesAsync();
                await transaction.CommitAsync();

                // The session user was loaded by a different context, so it is a separate instance
                // and must be updated by hand.
                if (CurrentUser?.Id == userId)
                {
                    CurrentUser.PasswordHash = newHash;
                }

                await _auditService.LogAsync(AuditActionType.PasswordChanged, "User", user.Id.ToString(), string.Format(_localizer.Get("Audit_ChangeUserPasswordFormat"), user.FullName));
                return true;
            }
            catch (Exception)
            {
                await transaction.RollbackAsync();
                throw;
            }
        }
        /// <summary>
        /// Same flow as ChangePasswordAsync but without checking the old password, and it does not
        /// update the session user.
        /// </summary>
        public async Task<bool> ResetPasswordAsync(int userId, string newPassword)
        {
            // Validate new password
            if (!string.IsNullOrEmpty(newPassword))
            {
                var passwordValidation = await _passwordValidator.ValidateAsync(newPassword);
                if (!passwordValidation.IsValid) throw new ValidationException(passwordValidation.Errors);
            }

             using var context = await _contextFactory.CreateDbContextAsync();
             using var transaction = await context.Database.BeginTransactionAsync();
             try
             {
                 var user = await context.Users.FindAsync(userId);
                 if (user == null) return false;

                 string newHash = string.Empty;
                 if (!string.IsNullOrEmpty(newPassword))
                 {
                    newHash = await Task.Run(() => BCrypt.Net.BCrypt.HashPassword(newPassword, 10));
                 }

                 user.PasswordHash = newHash; 
                 
                 await context.SaveChangesAsync();
                 await transaction.CommitAsync();
                 
                 await _auditService.LogAsync(AuditActionType.PasswordChanged, "User", user.Id.ToString(), string.Format(_localizer.Get("Audit_ResetUserPasswordFormat"), user.FullName));
                 return true;
             }
             catch (Exception)
             {
                 await transaction.RollbackAsync();
                 throw;
             }
        }

        public async Task<bool> FullNameExistsAsync(string fullName, int? excludeUserId = null)
        {
             using var context = await _contextFactory.CreateDbContextAsync();
             // Both sides are lowercased, so "Anna" matches "ANNA". When excludeUserId is 5, the
             // row with Id 5 is ignored, which lets a user keep their own name.
             return await context.Users.AnyAsync(u => u.FullName.ToLower() == fullName.ToLower() && (!excludeUserId.HasValue || u.Id != excludeUserId.Value));
        }

        public async Task<bool> HasAnyUserAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // True as soon as any row exists, whether or not that user is active.
            return await context.Users.AnyAsync();
        }

        public async Task<List<User>> GetAllUsersAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            // AsNoTracking returns detached entities, so edits to them are not saved by this
            // service.
            return await context.Users.AsNoTracking().OrderBy(u => u.FullName).ToListAsync();
        }

        public async Task<List<User>> GetActiveUsersAsync()
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            return await context.Users.AsNoTracking().Where(u => u.IsActive).OrderBy(u => u.FullName).ToListAsync();
        }

        public void SetCurrentUser(User user)
        {
            _userSession.CurrentUser = user;
        }

        /// <summary>
        /// The logout is audited before the session is cleared, so the entry still has the user's
        /// id.
        /// </summary>
        public async Task Logout()
        {
            var user = CurrentUser;
            if (user != null)
            {
                await _auditService.LogAsync(AuditActionType.Logout, "User", user.Id.ToString(), _localizer.Get("Auth_Legacy_143"));
            }
            // The null-forgiving operator passes null through SetCurrentUser's non-nullable
            // parameter to empty the session.
            SetCurrentUser(null!);
        }

        public bool HasPermission(User? user, string permissionKey)
        {
            if (user == null) return false;
            // Admins pass every check without their Permissions JSON being read.
            if (user.IsAdmin) return true;

            try
            {
                var perms = JsonSerializer.Deserialize<Dictionary<string, bool>>(user.Permissions);
                // Access needs the key to be present and set to true. With {"reports": false} or
                // no "reports" entry, "reports" yields false, and JSON that cannot be parsed also
                // yields false through the catch.
                return perms != null && perms.TryGetValue(permissionKey, out var hasAccess) && hasAccess;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Replaces the whole permission dictionary rather than merging it. An unknown userId does
        /// nothing, and the transaction is discarded.
        /// </summary>
        public async Task UpdateUserPermissionsAsync(int userId, Dictionary<string, bool> permissions)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            using var transaction = await context.Database.BeginTransactionAsync();
            try
            {
                var user = await context.Users.FindAsync(userId);
                if (user != null)
                {
                    // The previous JSON is captured before overwriting, so the audit entry can
                    // carry both the old and the new value.
                    var oldPermissions = user.Permissions;
                    user.Permissions = JsonSerializer.Serialize(permissions);
                    await context.SaveChangesAsync();
                    await transaction.CommitAsync();
                    
                    var oldDetails = JsonSerializer.Serialize(new { OldPermissions = oldPermissions });
                    var newDetails = JsonSerializer.Serialize(new { NewPermissions = user.Permissions });
                    await _auditService.LogAsync(AuditActionType.UserPermissionsChanged, "User", user.Id.ToString(), string.Format(_localizer.Get("Audit_ModifyUserPermissionsFormat"), user.FullName), oldDetails, newDetails);
                    
                    // The session copy is refreshed so HasPermission(CurrentUser, ...) sees the
                    // new rights without a fresh login.
                    if (CurrentUser?.Id == userId)
                    {
                        CurrentUser.Permissions = user.Permissions; 
                    }
                }
            }
            catch (Exception)
            {
                await transaction.RollbackAsync();
                throw;
            }
        }

        public async Task UpdateUserProfileAsync(int userId, string fullName, string? phone, string? jobTitle)
        {
             using var context = await _contextFactory.CreateDbContextAsync();
            using var transaction = await context.Database.BeginTransactionAsync();
             try
            {
                var user = await context.Users.FindAsync(userId);
                if (user != null)
                {
                    // A detached snapshot holds only the three fields being edited, so
                    // AuditHelper.GetChanges compares just those against the updated entity.
                    var oldUserSnapshot = new User
                    {
                        FullName = user.FullName,
                        Phone = user.Phone,
                        JobTitle = user.JobTitle
                    };

                    user.FullName = fullName;
                    user.Phone = phone;
                    user.JobTitle = jobTitle;
                    
                    await context.SaveChangesAsync();
                    await transaction.CommitAsync();
                    
                    // The helper returns the new-value details first and the old-value details
                    // second, and LogAsync takes them in the opposite order.
                    var (details, oldDetails) = JalneVik.Application.Helpers.AuditHelper.GetChanges(oldUserSnapshot, user);
                    await _auditService.LogAsync(AuditActionType.UserUpdated, "User", user.Id.ToString(), string.Format(_localizer.Get("Audit_ModifyUserProfileFormat"), user.FullName), oldDetails, details);
                    
                    if (CurrentUser?.Id == userId)
                    {
                        CurrentUser.FullName = fullName;
                        CurrentUser.Phone = phone;
                        CurrentUser.JobTitle = jobTitle;
                    }
                }
            }
            catch (Exception)
            {
                await transaction.RollbackAsync();
                throw;
            }
        }

        /// <summary>
        /// Only IsAdmin changes here and Permissions stays as stored, so HasPermission reads that
        /// stored JSON again once the flag is false.
        /// </summary>
        public async Task UpdateUserAdminStatusAsync(int userId, bool isAdmin)
        {
            using var context = await _contextFactory.CreateDbContextAsync();
            using var transaction = await context.Database.BeginTransactionAsync();
            try
            {
                var user = await context.Users.FindAsync(userId);
                if (user != null)
                {
                    var wasAdmin = user.IsAdmin;
                    user.IsAdmin = isAdmin;
                    await context.SaveChangesAsync();
                    await transaction.CommitAsync();
                    
                    var oldDetails = JsonSerializer.Serialize(new { WasAdmin = wasAdmin });
                    var newDetails = JsonSerializer.Serialize(new { IsAdmin = isAdmin });
                    // The admin-flag change is logged under the same action type and message as a
                    // permission change, and its detail records the before and after flag.
                    await _auditService.LogAsync(AuditActionType.UserPermissionsChanged, "User", user.Id.ToString(), string.Format(_localizer.Get("Audit_ModifyUserPermissionsFormat"), user.FullName), oldDetails, newDetails);
                    
                    if (CurrentUser?.Id == userId)
                    {
                        // The session user is updated so that admin checks in the running session
                        // take effect at once.
                        CurrentUser.IsAdmin = isAdmin;
                    }
                }
            }
            catch (Exception)
            {
                await transaction.RollbackAsync();
                throw;
            }
        }
    }
}
