using JalneVik.Tests.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JalneVik.Tests.Application;

[Collection(DataFolderCollection.Name)]
public class ContainerTests
{
    [Fact]
    public async Task Every_registered_service_resolves()
    {
        var services = await ApplicationContainer.CreateServicesAsync();
        await using var sp = services.BuildServiceProvider(new ServiceProviderOptions { ValidateScopes = true });
        using var scope = sp.CreateScope();

        foreach (var type in services.Where(d => !d.ServiceType.ContainsGenericParameters).Select(d => d.ServiceType).Distinct())
            Assert.NotNull(scope.ServiceProvider.GetService(type));
    }
}
