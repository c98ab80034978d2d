/*
 * Covers user creation and sign-in through the auth service: passwords, granted permissions, who
 * may create users, and the audit entry a login writes.
 */
using JalneVik.Core.Constants;

namespace JalneVik.Tests.Application;

[Collection(DataFolderCollection.Name)]
public class UsersTests
{
    [Fact]
    public async Task A_user_created_by_the_admin_logs_in_and_lacks_a_permission_not_granted()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        var auth = sp.GetRequiredService<IAuthService>();

        // On an empty database the first user can be created with no one signed in.
        var admin = await auth.CreateUserAsync("1234", "Admin", "Manager", isAdmin: true);
        Assert.NotNull(await auth.LoginAsync(admin.Id, "1234"));
        var cashier = await auth.CreateUserAsync("5678", "Cashier", "Cashier", false,
            new Dictionary<string, bool> { [PermissionKeys.PosAccess] = true });
        await auth.Logout();

        // A wrong password gives null rather than an exception.
        Assert.Null(await auth.LoginAsync(cashier.Id, "0000"));
        var user = await auth.LoginAsync(cashier.Id, "5678");

        Assert.NotNull(user);
        Assert.True(auth.HasPermission(user, PermissionKeys.PosAccess));
        // SettingsManage was never granted to the cashier, so it reads false.
        Assert.False(auth.HasPermission(user, PermissionKeys.SettingsManage));
    }

    [Fact]
    public async Task Only_an_admin_creates_users_once_one_exists()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        var auth = sp.GetRequiredService<IAuthService>();
        // The admin is created but not signed in, so the next creation has no admin to allow it
        // and throws.
        await auth.CreateUserAsync("1234", "Admin", "Manager", isAdmin: true);

        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => auth.CreateUserAsync("5678", "Cashier", "Cashier"));
    }

    [Fact]
    public async Task A_password_shorter_than_four_characters_is_refused()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        var auth = sp.GetRequiredService<IAuthService>();

        // The validator refuses the two-character password even for the first user, as an
        // exception rather than a null result.
        await Assert.ThrowsAsync<FluentValidation.ValidationException>(() => auth.CreateUserAsync("12", "Admin", "Manager", isAdmin: true));
    }

    [Fact]
    public async Task A_login_is_read_back_from_the_audit_log()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        var admin = await sp.SignInAdminAsync();
        var audit = sp.GetRequiredService<IAuditService>();

        var entry = Assert.Single(await audit.GetAuditLogsAsync(type: AuditActionType.Login));
        var log = await audit.GetAuditLogByIdAsync(entry.Id);

        Assert.Equal("Admin", log!.UserName);
        // The login entry names the user and carries the user's id, as text, as its entity id.
        Assert.Equal(admin.Id.ToString(), log.EntityId);
    }
}
