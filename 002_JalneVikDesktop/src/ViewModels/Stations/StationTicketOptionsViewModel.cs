/*
 * Holds eight ticket-field visibility switches as bindable properties and converts them to and
 * from a StationTicketOptions value. From builds a view model by calling Load, ToOptions takes a
 * snapshot, and CopyFrom chains ToOptions into Load.
 */
using System.Diagnostics.CodeAnalysis;

using CommunityToolkit.Mvvm.ComponentModel;

using JalneVik.Application.Stations;

namespace JalneVik.Desktop.ViewModels.Stations;

public partial class StationTicketOptionsViewModel : ObservableObject
{
    /// <summary>
    /// Every switch starts true, so a view model that never gets Load shows all fields.
    /// </summary>
    [ObservableProperty] private bool showStationName = true;
    [ObservableProperty] private bool showTicketKind = true;
    [ObservableProperty] private bool showOrderNumber = true;
    [ObservableProperty] private bool showTable = true;
    [ObservableProperty] private bool showDateTime = true;
    [ObservableProperty] private bool showCashier = true;
    [ObservableProperty] private bool showOrderType = true;
    [ObservableProperty] private bool showNotes = true;
    public static StationTicketOptionsViewModel From(
        StationTicketOptions options)
    {
        var vm = new StationTicketOptionsViewModel();
        vm.Load(options);
        return vm;
    }

    public void Load(StationTicketOptions options)
    {
        // Assigning through the generated properties raises change notifications for each value
        // that differs.
        ShowStationName = options.ShowStationName;
        ShowTicketKind = options.ShowTicketKind;
        ShowOrderNumber = options.ShowOrderNumber;
        ShowTable = options.ShowTable;
        ShowDateTime = options.ShowDateTime;
        ShowCashier = options.ShowCashier;
        ShowOrderType = options.ShowOrderType;
        ShowNotes = options.ShowNotes;
    }

    public void CopyFrom(StationTicketOptionsViewModel other)
    {
        // Going through ToOptions and Load keeps the list of copied fields in those two methods
        // only.
        Load(other.ToOptions());
    }

    public StationTicketOptions ToOptions()
    {
        // Builds a new options object on each call, so later edits to this view model don't reach
        // it.
        return new StationTicketOptions
        {
            ShowStationName = ShowStationName,
            ShowTicketKind = ShowTicketKind,
            ShowOrderNumber = ShowOrderNumber,
            ShowTable = ShowTable,
            ShowDateTime = ShowDateTime,
            ShowCashier = ShowCashier,
            ShowOrderType = ShowOrderType,
            ShowNotes = ShowNotes
        };
    }
}
