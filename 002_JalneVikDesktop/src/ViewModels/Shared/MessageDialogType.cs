/*
 * Five message dialog kinds, ending with Question; Information is first, so
 * default(MessageDialogType) yields it.
 */
using Avalonia.Controls;
using Avalonia.Threading;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Material.Icons;

namespace JalneVik.Desktop.ViewModels.Shared;

public enum MessageDialogType
{
    Information,
    Success,
    Warning,
    Error,
    Question
}
