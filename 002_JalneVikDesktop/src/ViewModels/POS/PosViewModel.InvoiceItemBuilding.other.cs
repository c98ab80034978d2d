/*
 * Reacts to messenger messages and property-change events by refreshing this POS view model's
 * labels, notifications, staged item and selected customer. OnUserPreferenceChanged handles only
 * the current user's messages and a single preference key, and posts that work to the UI thread.
 * OnBrandingUpdated recomputes labels, raises change notifications for a fixed list of properties,
 * then rebuilds any staged item while keeping the entered quantity and unit type.
 * OnCustomerUpdated fetches the selected customer again and posts the result back to the UI
 * thread.
 */
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Serilog;
using System;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text.Json;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Application.Interfaces;
using JalneVik.Desktop.ViewModels.Products;
using JalneVik.Desktop.Messages;
using CommunityToolkit.Mvvm.Messaging;

namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel
{
    private void OnAddProductSaved(Product product)
    {
        A(product);
    }

    private void OnUserPreferenceChanged(object recipient, UserPreferenceChangedMessage message)
    {
        var closure = new ews { nbl = this, nbk = message };
        // Messages whose UserId differs from the current user's Id are ignored; when there is no
        // current user the right-hand side is null.
        if (message.UserId != mne.CurrentUser?.Id)
            return;

        // Only one preference key leads to any work, and that work runs later on the UI thread
        // rather than inline.
        if (message.Key == eaa.fkk.drH())
            Dispatcher.UIThread.Post(closure.A);
    }

    private void OnBrandingUpdated(object recipient, BrandingUpdatedMessage message)
    {
        WeightUnitLabel = P();
        DiscountLabelText = A(eaa.fkk.boI());
        o();
        p();
        X();
        OnPropertyChanged(eaa.fkk.LU());
        OnPropertyChanged(eaa.fkk.Lw());
        OnPropertyChanged(eaa.fkk.aGQ());
        OnPropertyChanged(eaa.fkk.aGp());
        OnPropertyChanged(eaa.fkk.aGr());
        OnPropertyChanged(eaa.fkk.aGR());
        OnPropertyChanged(eaa.fkk.aGT());
        OnPropertyChanged(eaa.fkk.aGs());
        OnPropertyChanged(eaa.fkk.aGu());
        OnPropertyChanged(eaa.fkk.aGU());
        OnPropertyChanged(eaa.fkk.aGo());
        OnPropertyChanged(eaa.fkk.aGO());
        OnPropertyChanged(eaa.fkk.afT());
        OnPropertyChanged(eaa.fkk.afs());
        OnPropertyChanged(eaa.fkk.afu());
        OnPropertyChanged(eaa.fkk.afU());
        OnPropertyChanged(eaa.fkk.afW());
        OnPropertyChanged(eaa.fkk.afv());
        OnPropertyChanged(eaa.fkk.afw());

        // The remaining steps apply only while an item is staged.
        if (!HasStagedItem)
            return;

        // The quantity text and unit type are read before the rebuild and written back after it,
        // so the cashier's entries survive the re-staging; the price type is passed into the
        // rebuild instead.
        string quantityText = StagedQuantityText;
        PriceType priceType = StagedPriceType;
        UnitType unitType = StagedUnitType;
        ProductUnit? unit = moi;
        // A staged product takes precedence over a staged quick button; if neither is set, nothing
        // is rebuilt but the saved values are still written back.
        if (StagedProduct != null)
            A(StagedProduct, StagedThumbnail, unit, priceType);
        else if (StagedQuickButton != null)
            A(StagedQuickButton, StagedThumbnail);

        StagedQuantityText = quantityText;
        StagedUnitType = unitType;
        W();
        r();
        I();
    }

    private async void OnCustomerUpdated(object recipient, CustomerUpdatedMessage message)
    {
        // Only an update to the currently selected customer matters.
        if (SelectedCustomer == null || SelectedCustomer.Id != message.Value.Id)
            return;

        try
        {
            var lookup = new ewt { nbn = this };
            // The fetch is awaited off the UI thread; a found customer and a missing one each post
            // a different callback to the UI thread.
            lookup.nbm = await mnf.GetByIdAsync(message.Value.Id);
            if (lookup.nbm != null)
                Dispatcher.UIThread.Post(lookup.A);
            else
                Dispatcher.UIThread.Post(() => j());
        }
        catch (Exception ex)
        {
            // This is an async void handler, so exceptions are caught here and logged as a warning
            // instead of escaping to the caller.
            Log.Warning(ex, eaa.fkk.Ece());
        }
    }

    private void OnWatchedPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only one property name among the watched changes triggers a refresh.
        if (e.PropertyName == eaa.fkk.cQ())
            ag();
    }
}
