/*
 * Checks that the container App.BuildServices makes resolves the main shell and every service type
 * that App.ConfigureServices registers from the JalneVik.Application.Interfaces namespace.
 */
using JalneVik.Desktop;
using JalneVik.Desktop.ViewModels;

namespace JalneVik.Tests.Desktop;

[Collection(DataFolderCollection.Name)]
public class StartTests
{
    [Fact]
    public void The_container_built_as_at_start_gives_the_shell_and_every_application_service()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("jv-start-").FullName);
        // A separate collection filled by ConfigureServices gives the list of registered service
        // types to check.
        var collection = new ServiceCollection();
        App.ConfigureServices(collection);

        var services = App.BuildServices();

        Assert.NotNull(services.GetRequiredService<MainWindowViewModel>());
        // Services are resolved from a scope so scoped registrations can be created.
        using var scope = services.CreateScope();
        // Distinct skips a type registered more than once.
        foreach (var type in collection.Select(d => d.ServiceType).Where(t => t.Namespace == "JalneVik.Application.Interfaces").Distinct())
            Assert.NotNull(scope.ServiceProvider.GetRequiredService(type));
    }
}
