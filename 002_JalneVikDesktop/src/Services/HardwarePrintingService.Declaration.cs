using System.Collections.Concurrent;
using JalneVik.Application.Interfaces;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;

namespace JalneVik.Desktop.Services;

public partial class HardwarePrintingService : IHardwarePrintingService
{
}
