/*
 * Holds the choices for an Excel export and the commands that run or close it: a default weight
 * unit picked from three fixed labels, plus switches for packaging and multiple barcodes.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Microsoft.Extensions.DependencyInjection;
using Serilog;
using Avalonia.Threading;
using JalneVik.Application.Services;
using System.Collections.Generic;
namespace JalneVik.Desktop.ViewModels.Settings
{
    public partial class ExcelExportViewModel : ViewModelBase
    {
        public IRelayCommand CloseCommand { get; }
        public List<string> AvailableWeightUnits { get; } = new() { "قطعة", "مشكل", "كلبر" };
        [ObservableProperty]
        private string _defaultWeightUnit = "قطعة";
        [ObservableProperty]
        private bool _includePackaging = true;
        [ObservableProperty]
        private bool _supportMultipleBarcodes;
        public IAsyncRelayCommand ExportCommand { get; }
    }
}
