using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Audit;
using JalneVik.Tests.Application;
using JalneVik.Tests.Infrastructure;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace JalneVik.Tests.Reports;

/// <summary>The audit log screen as the program's container builds it.</summary>
[Collection(DataFolderCollection.Name)]
public class AuditLogTests
{
    [Fact]
    public async Task The_audit_log_screen_lists_a_login()
    {
        await using var sp = await ApplicationContainer.CreateAsync();
        using var scope = sp.CreateScope();
        var auth = scope.ServiceProvider.GetRequiredService<IAuthService>();
        var admin = await auth.CreateUserAsync("1234", "Admin", "Manager", isAdmin: true);
        await auth.LoginAsync(admin.Id, "1234");

        var screen = scope.ServiceProvider.GetRequiredService<AuditLogViewModel>();
        while (screen.IsLoading) await Task.Delay(20);
        await screen.LoadLogsAsync(reset: true);

        Assert.Contains(screen.AuditLogs, l => l.ActionType == AuditActionType.Login);
    }
}
