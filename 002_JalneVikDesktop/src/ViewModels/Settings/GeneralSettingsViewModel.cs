/*
 * Holds the editable company details on the general settings screen as bindable text fields, with
 * an IsSaving flag the view can bind to while a save is running.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using JalneVik.Application.Services;
using Microsoft.Extensions.DependencyInjection;
namespace JalneVik.Desktop.ViewModels.Settings
{
    public partial class GeneralSettingsViewModel : ViewModelBase
    {
        [ObservableProperty]
        private bool _isSaving;
        [ObservableProperty]
        private string _companyName = string.Empty;
        [ObservableProperty]
        private string _companyPhone = string.Empty;
        [ObservableProperty]
        private string _companyAddress = string.Empty;
        [ObservableProperty]
        private string _companyRc = string.Empty;
        [ObservableProperty]
        private string _companyNif = string.Empty;
        [ObservableProperty]
        private string _companyNis = string.Empty;
        [ObservableProperty]
        private string _companyArt = string.Empty;
        [ObservableProperty]
        private string _companyActivity = string.Empty;
        [ObservableProperty]
        private string _companyCapital = string.Empty;
        [ObservableProperty]
        private string _companyRib = string.Empty;
    }
}
