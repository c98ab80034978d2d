/*
 * Runs two point-of-sale commands, one opening the customer offers window and one asking the print
 * service to open the cash drawer. Each first checks a permission flag and, if it is false, shows
 * a warning toast and stops. After that check, exceptions go through the error handler: offer
 * failures become the status message, and drawer failures become an error toast.
 */
using System.Reflection;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using eaa;
using Microsoft.AspNetCore.SignalR.Client;
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Messages;
using JalneVik.Desktop.Services;
using JalneVik.Desktop.ViewModels.Promotions;
using JalneVik.Desktop.ViewModels.Products;
using JalneVik.Desktop.ViewModels.Reports;
using JalneVik.Desktop.Views.Products;
using JalneVik.Desktop.Views.Promotions;
using JalneVik.Desktop.Views.POS;
using System.Text.Json;
using System.Collections.ObjectModel;
using WindowClasses = JalneVik.Desktop.Views;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel : ViewModelBase
{
    #region Branches Commands

    [RelayCommand]
    private async Task OpenPromotionsAsync()
    {
        if (!CanViewPromotions)
        {
            _dialogService.ShowToast(L(fkk.bIo()), L(fkk.CCD()), NotificationType.Warning);
            return;
        }
        try
        {
            var vm = new CustomerOffersViewModel(_productService, _errorHandler);
            // Offers are loaded before the window is created, so if loading throws, no window
            // appears.
            await vm.LoadOffersAsync();
            var window = new CustomerOffersWindow { DataContext = vm };
            // Show opens the window without waiting for it to close, so the command completes
            // right away.
            window.Show();
        }
        catch (Exception ex)
        {
            StatusMessage = _errorHandler.GetFriendlyMessage(ex);
        }
    }
    [RelayCommand]
    private async Task OpenCashDrawerAsync()
    {
        // The attempt is logged before the permission check, so refused attempts are logged too.
        Serilog.Log.Information(fkk.Ecv());
        if (!CanOpenDrawer)
        {
            Serilog.Log.Information(fkk.EcW());
            _dialogService.ShowToast(L(fkk.bIo()), L(fkk.bHb()), NotificationType.Warning);
            return;
        }
        try
        {
            await _printService.OpenCashDrawerAsync();
        }
        catch (Exception ex)
        {
            // Catching here keeps a print service failure from escaping the command.
            _dialogService.ShowToast(L(fkk.Bfj()), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
        }
    }
    #endregion
}
