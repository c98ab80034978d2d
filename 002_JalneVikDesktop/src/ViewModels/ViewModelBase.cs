using CommunityToolkit.Mvvm.ComponentModel;

namespace JalneVik.Desktop.ViewModels;

/// <summary>
/// Base of every view model. ObservableValidator gives ValidateAllProperties and HasErrors to the
/// forms.
/// </summary>
public abstract class ViewModelBase : ObservableValidator
{
}
