/*
 * Builds the data behind two point-of-sale pickers and opens them. BrowseTables runs only when
 * UsesOrderDetails is true. It resolves the floor service, loads the floors and re-reads the held
 * orders. It then turns each floor that has tables into a picker floor whose tables are marked
 * current, occupied or free. PickVariantAsync loads a product's variants as cards and opens the
 * variant picker. Both report failures as an error toast and leave the picker closed.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Interfaces;
using JalneVik.Application.Stations;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Desktop.Models;
using JalneVik.Desktop.Services;
using System;
using System.Collections.ObjectModel;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;


namespace JalneVik.Desktop.ViewModels.POS;

public partial class PosViewModel : ViewModelBase
{
    [RelayCommand]
    private async Task BrowseTables()
    {
        if (!UsesOrderDetails) return;

        try
        {
            // The service is looked up once and cached; if no container or registration exists,
            // the method returns without any message.
            _floorService ??= App.Services?.GetService(typeof(IFloorService)) as IFloorService;
            if (_floorService == null) return;

            var floors = await _floorService.GetAllAsync();
            // The held orders are read anew, so a table parked or paid on another till shows as it is.
            await LoadSuspendedInvoicesAsync();
            var unpaidOrderCountByTableId = SuspendedInvoiceSummaries
                .Where(s => s.TableId != null)
                .GroupBy(s => s.TableId!.Value)
                .ToDictionary(g => g.Key, g => g.First());

            var pickerFloors = new List<PickerFloor>();
            foreach (var f in floors.Where(x => x.Tables.Count > 0))
            {
                pickerFloors.Add(new PickerFloor
                {
                    Id = f.Id,
                    Name = f.Name,
                    MapWidth = f.MapWidth,
                    MapHeight = f.MapHeight,
                    Tables = f.Tables.Select(t => new PickerTable
                    {
                        Id = t.Id, Name = t.Name, X = t.PosX, Y = t.PosY,
                        Held = unpaidOrderCountByTableId.TryGetValue(t.Id, out var unpaidOrder) ? unpaidOrder : null,
                        State = t.Id == SelectedTableId ? PickerTableState.Current : unpaidOrder != null ? PickerTableState.Occupied : PickerTableState.Free,
                    }).ToList()
               });
            }

            PickerFloors = new ObservableCollection<PickerFloor>(pickerFloors);
            HasTables = pickerFloors.Count > 0;

            if (!HasTables) {
                _dialogService.ShowToast(L(eaa.fkk.bIo()), L(eaa.fkk.Bpv()), NotificationType.Information); return; }

            // Every floor kept has at least one table, so this picks the first floor in the order
            // the service returned.
            var defaultFloor = pickerFloors.FirstOrDefault(f => f.Tables.Any()) ?? pickerFloors.First();
            SelectPickerFloor(defaultFloor);

            // Cashier always types the table number on the screen — fresh per picker open.
            TableNumberText = string.Empty;
            OnPropertyChanged(eaa.fkk.agn());
            IsTablePickerOpen = true;
        }
        catch (Exception ex)
        {
            _dialogService.ShowToast(L(eaa.fkk.bIl()), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
        }
    }

    /// <summary>Opens the variant picker for a product.</summary>
    private async Task PickVariantAsync(Product product, PriceType priceType)
    {
        var service = VariantService;
        if (service == null) return;
        try
        {
            var variants = await service.GetByProductAsync(product.Id, false);
            // Product and price type are stored only after the fetch succeeds.
            _variantPickerProduct = product;
            _variantPickPriceType = priceType;

            // On a failed fetch the previous cards stay and the picker stays closed.
            VariantCards.Clear();
            foreach (var v in variants)
                VariantCards.Add(new VariantPickCard(v, product));
            VariantPickerHasCards = VariantCards.Count > 0;

            VariantPickerTitle = product.Name;
            IsVariantPickerOpen = true;
        }
        catch (Exception ex)
        {
            _dialogService.ShowToast(L(eaa.fkk.Bfj()), _errorHandler.GetFriendlyMessage(ex), NotificationType.Error);
        }
    }
}
