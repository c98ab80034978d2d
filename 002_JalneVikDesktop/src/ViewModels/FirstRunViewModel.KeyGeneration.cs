/*
 * Adds an observable flag to the first-run view model; the CommunityToolkit generator turns this
 * field into a bindable IsPreActivated property.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Constants;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Shared;
using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace JalneVik.Desktop.ViewModels;

/// <summary>
/// Activation key state.
/// </summary>
public sealed partial class FirstRunViewModel
{
    #region Activation Note

    /// <summary>
    /// Bound views are notified whenever the generated property changes.
    /// </summary>
    [ObservableProperty]
    private bool _isPreActivated;

    #endregion
}
