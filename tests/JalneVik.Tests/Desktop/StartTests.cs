using JalneVik.Desktop;
using JalneVik.Desktop.ViewModels;
using JalneVik.Tests.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JalneVik.Tests.Desktop;

[Collection(DataFolderCollection.Name)]
public class StartTests
{
    [Fact]
    public void The_container_built_as_at_start_gives_the_shell()
    {
        Environment.SetEnvironmentVariable("XDG_DATA_HOME", Directory.CreateTempSubdirectory("jv-start-").FullName);

        var services = App.BuildServices();

        Assert.NotNull(services.GetRequiredService<MainWindowViewModel>());
    }
}
