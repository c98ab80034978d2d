using JalneVik.Core.Enums;
using JalneVik.Desktop;
using JalneVik.Desktop.ViewModels;
using JalneVik.Tests.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JalneVik.Tests.Desktop;

[Collection(DataFolderCollection.Name)]
public class LoginTests
{
    [Fact]
    public async Task First_run_makes_the_admin_who_logs_in_and_a_wrong_password_is_refused()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("jv-login-").FullName);
        var services = App.BuildServices();

        var firstRun = services.GetRequiredService<FirstRunViewModel>();
        var done = false;
        firstRun.Completed += (_, _) => done = true;
        firstRun.SelectFreshStartCommand.Execute(null);
        firstRun.SelectedBusinessType = BusinessType.Supermarket;
        firstRun.AdminName = "Admin";
        firstRun.Password = firstRun.ConfirmPassword = "Secret#123";
        await firstRun.FinishCommand.ExecuteAsync(null);
        Assert.True(done, firstRun.ErrorMessage);

        var login = services.GetRequiredService<LoginViewModel>();
        string? loggedIn = null;
        login.LoggedIn += (_, user) => loggedIn = user.FullName;
        await login.LoadAsync();

        login.Password = "wrong";
        await login.LoginCommand.ExecuteAsync(null);
        Assert.Null(loggedIn);
        Assert.NotEmpty(login.ErrorMessage);

        login.Password = "Secret#123";
        await login.LoginCommand.ExecuteAsync(null);
        Assert.Equal("Admin", loggedIn);
    }
}
