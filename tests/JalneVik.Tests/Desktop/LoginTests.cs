using JalneVik.Core.Constants;
using JalneVik.Desktop;
using JalneVik.Desktop.ViewModels;

namespace JalneVik.Tests.Desktop;

[Collection(DataFolderCollection.Name)]
public class LoginTests
{
    [Fact]
    public void First_run_asks_for_the_activation_key_and_the_licence_server_refuses_it()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("jv-firstrun-").FullName);
        var firstRun = App.BuildServices().GetRequiredService<FirstRunViewModel>();

        firstRun.SelectFreshStartCommand.Execute(null);
        Assert.True(firstRun.IsGenerateKeyStep);

        firstRun.ActivationKey = "AAAA-BBBB-CCCC";
        firstRun.ActivateCommand.Execute(null);
        Assert.True(firstRun.IsGenerateKeyStep);
        Assert.NotEmpty(firstRun.ErrorMessage);
    }

    [Fact]
    public async Task The_admin_of_a_business_set_up_behind_activation_logs_in_and_a_wrong_password_is_refused()
    {
        // The test begins behind the activation step, as the first run leaves a PC: the type chosen,
        // the database made, the first admin created.
        await FreshDatabase.CreateAsync();
        DatabaseWorkspace.SetActiveForNextStart(BusinessType.Supermarket);
        var services = App.BuildServices();
        await services.GetRequiredService<IAuthService>().CreateUserAsync("Secret#123", "Admin", isAdmin: true);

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
