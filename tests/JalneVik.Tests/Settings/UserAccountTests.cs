/*
 * Drives the auth service directly to check account rules. A user's own password change needs the
 * current password, and a deactivated user can no longer log in. The last active admin can be
 * neither deactivated nor demoted. A cashier's session cannot reset someone else's password.
 * Logins switch the acting user between steps.
 */
namespace JalneVik.Tests.Settings;

[Collection(DataFolderCollection.Name)]
public class UserAccountTests
{
    [Fact]
    public async Task A_user_changes_the_password_and_once_deactivated_cannot_log_in()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        var admin = await sp.SignInAdminAsync();
        var auth = sp.GetRequiredService<IAuthService>();
        var cashier = await auth.CreateUserAsync("5678", "Cashier", "Cashier");

        // Logging in as the cashier makes the password changes below run in the cashier's session.
        await auth.LoginAsync(cashier.Id, "5678");
        // A wrong current password returns false rather than throwing, and the password stays 5678
        // for the next call.
        Assert.False(await auth.ChangePasswordAsync(cashier.Id, "0000", "4321"));
        Assert.True(await auth.ChangePasswordAsync(cashier.Id, "5678", "4321"));
        Assert.Null(await auth.LoginAsync(cashier.Id, "5678"));
        Assert.NotNull(await auth.LoginAsync(cashier.Id, "4321"));

        // Signing back in as admin before the status change keeps deactivation in the admin's
        // session.
        await auth.LoginAsync(admin.Id, "1234");
        await auth.SetUserActiveStatusAsync(cashier.Id, false);
        Assert.Null(await auth.LoginAsync(cashier.Id, "4321"));
    }

    [Fact]
    public async Task The_last_active_admin_is_neither_deactivated_nor_demoted()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        var admin = await sp.SignInAdminAsync();
        var auth = sp.GetRequiredService<IAuthService>();

        await Assert.ThrowsAsync<InvalidOperationException>(() => auth.SetUserActiveStatusAsync(admin.Id, false));
        await Assert.ThrowsAsync<InvalidOperationException>(() => auth.UpdateUserAdminStatusAsync(admin.Id, false));
        // Both refused calls leave the admin active.
        Assert.True((await auth.GetUserByIdAsync(admin.Id))!.IsActive);
    }

    [Fact]
    public async Task A_cashier_cannot_reset_another_users_password()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        var admin = await sp.SignInAdminAsync();
        var auth = sp.GetRequiredService<IAuthService>();
        var cashier = await auth.CreateUserAsync("5678", "Cashier", "Cashier");
        await auth.LoginAsync(cashier.Id, "5678");

        // The cashier's session is current here, so resetting the admin's password is refused with
        // an exception.
        await Assert.ThrowsAsync<UnauthorizedAccessException>(() => auth.ResetPasswordAsync(admin.Id, "0000"));
        // The admin's original password still works, so nothing was changed.
        Assert.NotNull(await auth.LoginAsync(admin.Id, "1234"));
    }
}
