/*
 * Holds the choices for an Excel import, using the same three unit labels as the export screen. It
 * adds a switch for hybrid weights and a loading flag, and provides commands to run the import or
 * close.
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
    public partial class ExcelImportViewModel : ViewModelBase
    {
        public IRelayCommand CloseCommand { get; }
        [ObservableProperty]
        private bool _isLoading;
        public List<string> AvailableWeightUnits { get; } = new() { "قطعة", "مشكل", "كلبر" };
        [ObservableProperty]
        private string _defaultWeightUnit = "قطعة";
        [ObservableProperty]
        private bool _supportHybridWeights = false;
        [ObservableProperty]
        private bool _includePackaging = true;
        [ObservableProperty]
        private bool _supportMultipleBarcodes;
        public IAsyncRelayCommand ImportCommand { get; }
    }
}
