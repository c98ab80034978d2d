/*
 * Handles choosing a fresh start on the welcome step: it clears the error text and business type,
 * then routes to user setup or key generation depending on allowActivationSkip.
 */
using CommunityToolkit.Mvvm.Input;
using JalneVik.Core.Constants;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Shared;

namespace JalneVik.Desktop.ViewModels;

public sealed partial class FirstRunViewModel
{
    #region Navigation Commands

    /// <summary>
    /// Selects the fresh-start first-run mode and advances to the activation/license step.
    /// </summary>
    [RelayCommand]
    private void SelectFreshStart()
    {
        // Ignored outside the welcome step, so invoking it again later cannot reroute the wizard.
        if (CurrentStep != FirstRunStep.Welcome) return;

        ErrorMessage = "";

        SetupMode = SetupMode.FreshStart;
        SelectedBusinessType = null;

        if (allowActivationSkip)
        {
            NavigateToStep(FirstRunStep.SetupUser);
            return;
        }

        NavigateToStep(FirstRunStep.GenerateKey);
    }

    #endregion
}
