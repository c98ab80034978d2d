/*
 * Carries one changed property of an audit entry: its name, its values before and after as untyped
 * objects, and a flag marking image values.
 */
using System.Net.Http;
using System.Net.Http.Json;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using Material.Icons;
using JalneVik.Desktop.Services;
using System.Text.Json;
using Avalonia.Threading;
using JalneVik.Application.DTOs;
using JalneVik.Desktop.ViewModels.CashDrawer;

namespace JalneVik.Desktop.ViewModels.Audit;

public class AuditChangeItem
{
    public string PropertyName { get; set; } = string.Empty;
    public object? OldValue { get; set; }
    public object? NewValue { get; set; }
    public bool IsImage { get; set; }
}
