using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Constants;
using JalneVik.Core.Enums;
using JalneVik.Core.Interfaces;
using JalneVik.Desktop.Services;
using JalneVik.Infrastructure.Data;
using Serilog;

namespace JalneVik.Desktop.ViewModels;

/// <summary>
/// The first run: the business type, whose own database in the data folder is created, then the
/// first admin user. The database is chosen by the business type, so nothing that opens it is
/// taken from the container before the type is set.
/// </summary>
public sealed partial class FirstRunViewModel : ViewModelBase
{
    private readonly IServiceProvider _services;
    private readonly ILicensingService? _licensing;

    /// <summary>
    /// Never set: the activation step is not skipped.
    /// </summary>
    private readonly bool allowActivationSkip;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsWelcomeStep), nameof(IsGenerateKeyStep), nameof(IsSetupUserStep))]
    private FirstRunStep _currentStep = FirstRunStep.Welcome;

    [ObservableProperty]
    private SetupMode _setupMode;

    [ObservableProperty]
    private BusinessType? _selectedBusinessType;

    [ObservableProperty]
    private string _errorMessage = "";

    [ObservableProperty]
    private string _activationKey = "";

    [ObservableProperty]
    private string _adminName = "";

    [ObservableProperty]
    private string _password = "";

    [ObservableProperty]
    private string _confirmPassword = "";

    [ObservableProperty]
    private bool _isWorking;

    /// <summary>Raised once the first admin user exists.</summary>
    public event EventHandler? Completed;

    public FirstRunViewModel(IServiceProvider services)
    {
        _services = services;
        _licensing = services.GetService<ILicensingService>();
        // The types this build offers (the business profile's); None marks a backup of unknown type.
        BusinessTypes = services.GetService<IBusinessProfileService>()?.AvailableTypes
            ?? Enum.GetValues<BusinessType>().Where(t => t != BusinessType.None).ToArray();
    }

    public IReadOnlyList<BusinessType> BusinessTypes { get; }

    /// <summary>Where the databases of this PC are kept.</summary>
    public string DataFolder => DatabaseWorkspace.AppDataFolder;

    public string HardwareId => _licensing?.GetHardwareId() ?? "";

    public bool IsWelcomeStep => CurrentStep == FirstRunStep.Welcome;
    public bool IsGenerateKeyStep => CurrentStep == FirstRunStep.GenerateKey;
    public bool IsSetupUserStep => CurrentStep == FirstRunStep.SetupUser;

    /// <summary>
    /// Opens the wizard at the admin step, for a database whose business type is already chosen
    /// but which has no user yet.
    /// </summary>
    public void StartAtUserStep(BusinessType type)
    {
        SetupMode = SetupMode.FreshStart;
        SelectedBusinessType = type;
        CurrentStep = allowActivationSkip ? FirstRunStep.SetupUser : FirstRunStep.GenerateKey;
    }

    private void NavigateToStep(FirstRunStep step)
    {
        ErrorMessage = "";
        CurrentStep = step;
    }

    [RelayCommand]
    private void Activate()
    {
        if (CurrentStep != FirstRunStep.GenerateKey) return;

        if (_licensing is null || !_licensing.ValidateKey(ActivationKey.Trim()))
        {
            ErrorMessage = "The activation key is not valid for this PC.";
            return;
        }

        NavigateToStep(FirstRunStep.SetupUser);
    }

    [RelayCommand]
    private async Task FinishAsync()
    {
        if (CurrentStep != FirstRunStep.SetupUser || IsWorking) return;

        if (SelectedBusinessType is not { } type) { ErrorMessage = "Choose the business type."; return; }
        if (string.IsNullOrWhiteSpace(AdminName)) { ErrorMessage = "Enter the admin's name."; return; }
        if (Password != ConfirmPassword) { ErrorMessage = "The passwords do not match."; return; }

        IsWorking = true;
        ErrorMessage = "";
        try
        {
            // The type picks the database file; it is recorded before anything opens the database.
            DatabaseWorkspace.SetActiveForNextStart(type);
            if (DatabaseWorkspace.Active != type)
            {
                // This process already opened another type's database: the choice needs a restart.
                AppRestart.RestartNow();
                return;
            }

            var contextFactory = _services.GetRequiredService<IDbContextFactory<JalneVikDbContext>>();
            await using (var context = await contextFactory.CreateDbContextAsync())
            {
                await DatabaseUpgrade.MigrateAsync(context);
            }

            if (_services.GetService<IBusinessProfileService>() is { } profile) await profile.SetAsync(type);
            _services.GetRequiredService<ILocalizationService>().SetBusinessType(type);

            var auth = _services.GetRequiredService<IAuthService>();
            await auth.CreateUserAsync(Password, AdminName.Trim(), isAdmin: true);

            Log.Information("First run done: {Type}, admin {Name}", type, AdminName);
            Completed?.Invoke(this, EventArgs.Empty);
        }
        catch (FluentValidation.ValidationException ex)
        {
            ErrorMessage = string.Join(Environment.NewLine, ex.Errors.Select(e => e.ErrorMessage));
        }
        catch (Exception ex)
        {
            Log.Error(ex, "First run failed");
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsWorking = false;
        }
    }
}
