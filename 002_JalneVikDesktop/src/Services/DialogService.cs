/*
 * Shows dialogs, pickers and toast notifications for the desktop window, all reached through the
 * classic desktop lifetime's main window. Modal dialogs work by placing a dialog view model in the
 * main view model's single CurrentModal slot, awaiting that dialog's result task, and clearing the
 * slot in a finally block. Toasts go through two lazily created notification managers, one for
 * timed toasts and one for persistent ones, each showing at most one item. File and folder pickers
 * use the main window's StorageProvider and return a local path, or null when there is no window
 * or nothing was chosen.
 */
using System.IO;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.ApplicationLifetimes;
using Avalonia.Controls.Notifications;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using Microsoft.Extensions.DependencyInjection;
using JalneVik.Application.Interfaces;
using JalneVik.Desktop.ViewModels;
using JalneVik.Desktop.ViewModels.PriceChecker;
using JalneVik.Desktop.ViewModels.Shared;
using Serilog;

namespace JalneVik.Desktop.Services;

public class DialogService : IDialogService
{
    /// <summary>
    /// Created on the UI thread by the first ShowToast that finds a TopLevel; stays null, and
    /// creation is retried on the next call, when none is found.
    /// </summary>
    private WindowNotificationManager? _notificationManager;
    /// <summary>
    /// Kept apart from the timed-toast manager, so CloseAll on one manager never removes a toast
    /// shown by the other.
    /// </summary>
    private WindowNotificationManager? _persistentNotificationManager;

    /// <summary>
    /// Returns null when the application has no classic desktop lifetime or no main window yet;
    /// every method below checks for this and then does nothing or returns its empty result.
    /// </summary>
    private Window? GetMainWindow()
    {
        return (Avalonia.Application.Current?.ApplicationLifetime as IClassicDesktopStyleApplicationLifetime)?.MainWindow;
    }

    /// <summary>
    /// Returns the user's answer, or false when there is no MainWindowViewModel or when awaiting
    /// the dialog throws.
    /// </summary>
    public async Task<bool> ShowConfirmationAsync(string title, string message)
    {
        Log.Information("Showing confirmation dialog: '{Title}'", title);
        var mainWindow = GetMainWindow();
        // Get the main window's view model
        var vm = mainWindow?.DataContext as MainWindowViewModel;
        // Without a MainWindowViewModel as DataContext no dialog is shown and false is returned,
        // so callers cannot tell a missing window from a "no".
        if (vm != null)
        {
            var dialogVm = new MessageDialogViewModel(title, message, MessageDialogType.Question);
            
            try
            {
                Log.Debug("Setting modal dialog in MainWindow");
                vm.CurrentModal = dialogVm;
                var result = await dialogVm.Result;
                Log.Information("Dialog result: {Result}", result);
                return result;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to show modal dialog, falling back to desktop support.");
                return false;
            }
            finally
            {
                // Runs on success and on error; the slot is set to null rather than back to any
                // dialog that was showing before, as it holds only one modal.
                vm.CurrentModal = null;
                Log.Debug("Modal dialog cleared");
            }
        }

        Log.Warning("ShowConfirmationAsync: Could not find MainWindowViewModel in DataContext");
        return false; 
    }

    /// <summary>
    /// Each string becomes a ChoiceItem with true as its second argument; a null array throws from
    /// Select before any dialog is shown.
    /// </summary>
    public async Task<int> ShowChoiceAsync(string title, string message, string[] options)
    {
        // Map old string[] signature to new ChoiceItem signature
        return await ShowChoiceAsync(title, message, options.Select(o => new IDialogService.ChoiceItem(o, true)));
    }

    /// <summary>
    /// The returned value comes from the dialog's ResultSource; -1 means no MainWindowViewModel was
    /// found or awaiting the result threw.
    /// </summary>
    public async Task<int> ShowChoiceAsync(string title, string message, IEnumerable<IDialogService.ChoiceItem> options)
    {
        Log.Information("Showing choice dialog: '{Title}' - {Message}", title, message);
        var mainWindow = GetMainWindow();
        var vm = mainWindow?.DataContext as MainWindowViewModel;
        if (vm != null)
        {
            // ToList enumerates the options once, so a lazy sequence is read here and not again by
            // the dialog.
            var dialogVm = new ChoiceDialogViewModel(title, message, options.ToList());
            
            try
            {
                Log.Debug("Setting modal choice dialog in MainWindow");
                vm.CurrentModal = dialogVm;
                
                // We await a TaskCompletionSource directly since the ViewModel has no async logic
                int result = await dialogVm.ResultSource.Task;
                Log.Information("Choice dialog result: {Result}", result);
                return result;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to show modal choice dialog.");
                return -1; // Error fallback
            }
            finally
            {
                vm.CurrentModal = null;
                Log.Debug("Modal choice dialog cleared");
            }
        }

        Log.Warning("ShowChoiceAsync: Could not find MainWindowViewModel in DataContext");
        return -1;
    }

    /// <summary>
    /// Completes at once: the toast is queued on the UI thread and has not been shown yet when the
    /// returned task finishes.
    /// </summary>
    public Task ShowInfoAsync(string title, string message)
    {
        ShowToast(title, message, NotificationType.Information);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Unlike the other modal methods this has no catch, so an exception from the dialog's result
    /// reaches the caller after the slot is cleared; with no MainWindowViewModel it returns without
    /// showing anything.
    /// </summary>
    public async Task ShowHelpAsync(string title, string message)
    {
        var mainWindow = GetMainWindow();
        // Get the main window's view model
        var vm = mainWindow?.DataContext as MainWindowViewModel;
        if (vm != null)
        {
            var dialogVm = new MessageDialogViewModel(title, message, MessageDialogType.Information);
            
            try
            {
                vm.CurrentModal = dialogVm;
                await dialogVm.Result;
            }
            finally
            {
                vm.CurrentModal = null;
            }
        }
    }

    /// <summary>
    /// Like ShowInfoAsync, completes before the toast appears and uses the same single-item
    /// manager, so it replaces any toast still visible.
    /// </summary>
    public Task ShowErrorAsync(string title, string message)
    {
        ShowToast(title, message, NotificationType.Error);
        return Task.CompletedTask;
    }

    public Task ShowWarningAsync(string title, string message)
    {
        ShowToast(title, message, NotificationType.Warning);
        return Task.CompletedTask;
    }

    /// <summary>
    /// The title and the optional pattern list feed a single-selection open dialog; only the first
    /// picked file's local path is returned.
    /// </summary>
    public async Task<string?> OpenFilePickerAsync(string title, string[]? filters = null)
    {
        var mainWindow = GetMainWindow();
        if (mainWindow == null) return null;

        var options = new FilePickerOpenOptions
        {
            Title = title,
            AllowMultiple = false
        };

        if (filters != null && filters.Length > 0)
        {
            // The label follows the first check that matches, in this order; for example {"*.png",
            // "*.csv"} gives "Images" because the png test runs before the csv test.
            var fileTypeName = "Documents";
            if (filters.Any(f => f.Contains("jp", StringComparison.OrdinalIgnoreCase) || f.Contains("png", StringComparison.OrdinalIgnoreCase))) fileTypeName = "Images";
            else if (filters.Any(f => f.Contains("txt", StringComparison.OrdinalIgnoreCase) || f.Contains("csv", StringComparison.OrdinalIgnoreCase))) fileTypeName = "Text Documents";
            else if (filters.Any(f => f.Contains("sl1ktx", StringComparison.OrdinalIgnoreCase))) fileTypeName = "JalneVik Data Archive";

            options.FileTypeFilter = new[]
            {
                new FilePickerFileType(fileTypeName)
                {
                    // All patterns go into one file type, so the picker offers one combined filter
                    // rather than one entry per pattern.
                    Patterns = filters
                }
            };
        }

        var result = await mainWindow.StorageProvider.OpenFilePickerAsync(options);
        // An empty result, such as a cancelled dialog, gives null.
        return result.Count > 0 ? result[0].Path.LocalPath : null;
    }

    /// <summary>
    /// The save dialog suggests defaultFileName and, when patterns are given, labels them all as
    /// one "Documents" choice.
    /// </summary>
    public async Task<string?> SaveFilePickerAsync(string title, string defaultFileName, string[]? filters = null)
    {
        var mainWindow = GetMainWindow();
        if (mainWindow == null) return null;

        var options = new FilePickerSaveOptions
        {
            Title = title,
            SuggestedFileName = defaultFileName
        };

        if (filters != null && filters.Length > 0)
        {
            options.FileTypeChoices = new[]
            {
                new FilePickerFileType("Documents")
                {
                    Patterns = filters
                }
            };
        }

        var result = await mainWindow.StorageProvider.SaveFilePickerAsync(options);
        // The provider returns null when the user cancels, which is passed on as null.
        return result?.Path.LocalPath;
    }

    /// <summary>
    /// Returns the entered text, or null when there is no MainWindowViewModel or awaiting the
    /// dialog throws.
    /// </summary>
    public async Task<string?> ShowInputAsync(string title, string message, string defaultText = "", bool isRequired = false)
    {
        Log.Information("Showing input dialog: '{Title}'", title);
        var mainWindow = GetMainWindow();
        var vm = mainWindow?.DataContext as MainWindowViewModel;
        if (vm != null)
        {
            var dialogVm = new InputDialogViewModel(title, message, defaultText, isRequired);
            
            try
            {
                Log.Debug("Setting modal input dialog in MainWindow");
                vm.CurrentModal = dialogVm;
                var result = await dialogVm.ResultSource.Task;
                Log.Information("Input dialog result: {Result}", result);
                return result;
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to show modal input dialog.");
                return null;
            }
            finally
            {
                vm.CurrentModal = null;
                Log.Debug("Modal input dialog cleared");
            }
        }

        Log.Warning("ShowInputAsync: Could not find MainWindowViewModel in DataContext");
        return null;
    }

    /// <summary>
    /// Any exception from the dialog's result is swallowed and turns into null, the same value
    /// returned when no MainWindowViewModel is found.
    /// </summary>
    public async Task<MaintenanceDialogResult?> ShowMaintenanceDialogAsync()
    {
        var mainWindow = GetMainWindow();
        var vm = mainWindow?.DataContext as MainWindowViewModel;
        if (vm != null)
        {
            var dialogVm = new MaintenanceDialogViewModel();
            try
            {
                vm.CurrentModal = dialogVm;
                return await dialogVm.Result;
            }
            catch { return null; }
            finally { vm.CurrentModal = null; }
        }

        return null;
    }

    public async Task<string?> ShowFolderPickerAsync(string title)
    {
        var mainWindow = GetMainWindow();
        if (mainWindow == null) return null;

        var options = new FolderPickerOpenOptions
        {
            Title = title,
            AllowMultiple = false
        };

        var result = await mainWindow.StorageProvider.OpenFolderPickerAsync(options);
        // The property pattern also handles a null result, so both a null list and an empty one
        // give null.
        return result is { Count: > 0 } ? result[0].Path.LocalPath : null;
    }

    /// <summary>
    /// Success, Warning and Error map to the matching Avalonia types; every other value,
    /// Information included, maps to Information.
    /// </summary>
    private static Avalonia.Controls.Notifications.NotificationType GetAvaloniaType(JalneVik.Desktop.Services.NotificationType type) => type switch
    {
        JalneVik.Desktop.Services.NotificationType.Success => Avalonia.Controls.Notifications.NotificationType.Success,
        JalneVik.Desktop.Services.NotificationType.Warning => Avalonia.Controls.Notifications.NotificationType.Warning,
        JalneVik.Desktop.Services.NotificationType.Error => Avalonia.Controls.Notifications.NotificationType.Error,
        _ => Avalonia.Controls.Notifications.NotificationType.Information
    };

    /// <summary>
    /// Posts the work at Background priority, so the toast appears after pending higher-priority UI
    /// work and the caller returns first.
    /// </summary>
    public void ShowToast(string title, string message, JalneVik.Desktop.Services.NotificationType type = JalneVik.Desktop.Services.NotificationType.Information)
    {
        var mainWindow = GetMainWindow();
        if (mainWindow == null) return;

        var avaloniaType = GetAvaloniaType(type);

        Dispatcher.UIThread.Post(() =>
        {
            // True only on the call that created the manager, which decides whether showing is
            // deferred below.
            bool isFirstShow = false;
            if (_notificationManager == null)
            {
                var topLevel = TopLevel.GetTopLevel(mainWindow);
                if (topLevel != null)
                {
                    _notificationManager = new WindowNotificationManager(topLevel)
                    {
                        Position = Avalonia.Controls.Notifications.NotificationPosition.BottomRight,
                        MaxItems = 1
                    };
                    // MaxItems of 1 together with CloseAll below keeps at most one timed toast on
                    // screen.
                    isFirstShow = true;
                }
            }

            // Ensure only one toast is visible at a time to prevent stacking/blocking main menu access
            _notificationManager?.CloseAll();

            // On the first show the notification is sent 50 ms later through a fresh UI-thread
            // post instead of in the same pass that created the manager; later calls show at once.
            if (isFirstShow)
            {
                Task.Delay(50).ContinueWith(_ => 
                {
                    Avalonia.Threading.Dispatcher.UIThread.Post(() => 
                    {
                        // Timed toasts expire after five seconds.
                        _notificationManager?.Show(new Avalonia.Controls.Notifications.Notification(title, message, avaloniaType, TimeSpan.FromSeconds(5)));
                    });
                });
            }
            else
            {
                _notificationManager?.Show(new Avalonia.Controls.Notifications.Notification(title, message, avaloniaType, TimeSpan.FromSeconds(5)));
            }
        }, DispatcherPriority.Background);
    }

    /// <summary>
    /// Works like ShowToast but with its own manager and a default of Warning; a new persistent
    /// toast replaces the previous one.
    /// </summary>
    public void ShowPersistentToast(string title, string message, JalneVik.Desktop.Services.NotificationType type = JalneVik.Desktop.Services.NotificationType.Warning)
    {
        var mainWindow = GetMainWindow();
        if (mainWindow == null) return;

        var avaloniaType = GetAvaloniaType(type);

        Dispatcher.UIThread.Post(() =>
        {
            bool isFirstShow = false;
            if (_persistentNotificationManager == null)
            {
                var topLevel = TopLevel.GetTopLevel(mainWindow);
                if (topLevel != null)
                {
                    _persistentNotificationManager = new WindowNotificationManager(topLevel)
                    {
                        Position = Avalonia.Controls.Notifications.NotificationPosition.BottomRight,
                        MaxItems = 1
                    };
                    isFirstShow = true;
                }
            }

            _persistentNotificationManager?.CloseAll();

            if (isFirstShow)
            {
                Task.Delay(50).ContinueWith(_ => 
                {
                    Avalonia.Threading.Dispatcher.UIThread.Post(() => 
                        _persistentNotificationManager?.Show(new Avalonia.Controls.Notifications.Notification(title, message, avaloniaType, TimeSpan.Zero)));
                });
            }
            else
            {
                _persistentNotificationManager?.Show(new Avalonia.Controls.Notifications.Notification(title, message, avaloniaType, TimeSpan.Zero));
            }
        }, DispatcherPriority.Background);
    }

    /// <summary>
    /// The caller supplies both the view model and the task that ends it; exceptions from that task
    /// are swallowed, and with no MainWindowViewModel the task is not awaited at all.
    /// </summary>
    public async Task ShowModalAsync(ViewModelBase modal, Task completion)
    {
        var mainWindow = GetMainWindow();
        var vm = mainWindow?.DataContext as MainWindowViewModel;
        if (vm != null)
        {
            try
            {
                vm.CurrentModal = modal;
                await completion;
            }
            catch { }
            finally { vm.CurrentModal = null; }
        }
    }

    /// <summary>
    /// Does nothing when there is no MainWindowViewModel or App.Services is null;
    /// GetRequiredService throws if any of the five services is not registered.
    /// </summary>
    public async Task ShowPrinterSetupDialogAsync()
    {
        var mainWindow = GetMainWindow();
        var vm = mainWindow?.DataContext as MainWindowViewModel;
        if (vm != null)
        {
            var services = App.Services;
            if (services != null)
            {
                var hardware = services.GetRequiredService<IHardwarePrintingService>();
                var settings = services.GetRequiredService<ISettingsService>();
                var loc = services.GetRequiredService<ILocalizationService>();
                var a4Service = services.GetRequiredService<IA4DocumentService>();
                var translator = services.GetRequiredService<IErrorTranslationService>();
                
                var modal = new PrinterSetupDialogViewModel(hardware, settings, loc, a4Service, translator);
                // Set before the try, so the slot is filled only after every service has been
                // resolved.
                vm.CurrentModal = modal;
                
                try
                {
                    await modal.Result;
                }
                finally
                {
                    vm.CurrentModal = null;
                }
            }
        }
    }

    /// <summary>
    /// Chooses its display by the main window's DataContext: the main view model gets the dialog as
    /// its whole current view, and a price checker gets it as an overlay.
    /// </summary>
    public async Task ShowConnectionLostDialogAsync()
    {
        var mainWindow = GetMainWindow();
        var vm = mainWindow?.DataContext as MainWindowViewModel;

        if (vm != null)
        {
            var services = App.Services;
            if (services != null)
            {
                var config = services.GetRequiredService<INetworkConfigService>();
                var loc = services.GetRequiredService<ILocalizationService>();
                var settings = services.GetRequiredService<JalneVik.Application.Interfaces.ISettingsService>();
                
                var modal = new ConnectionLostDialogViewModel(config, loc, this, settings);
                
                // The dialog replaces CurrentView rather than using the modal slot, and the saved
                // view is put back in finally, whatever view was shown before.
                var previousView = vm.CurrentView;
                vm.CurrentView = modal;

                try
                {
                    await modal.Result;
                }
                finally
                {
                    vm.CurrentView = previousView;
                }
            }
        }
        else if (mainWindow?.DataContext is PriceCheckerViewModel pcVm)
        {
            var services = App.Services;
            if (services != null)
            {
                var config = services.GetRequiredService<INetworkConfigService>();
                var loc = services.GetRequiredService<ILocalizationService>();
                var settings = services.GetRequiredService<JalneVik.Application.Interfaces.ISettingsService>();
                
                // Passing exitAppOnClose as true changes how this dialog behaves on close for the
                // price checker.
                var modal = new ConnectionLostDialogViewModel(config, loc, this, settings, exitAppOnClose: true);
                
                // IsConnected is set to false here but not restored in finally; only the overlay
                // is cleared.
                pcVm.IsConnected = false;
                pcVm.ConnectionLostOverlay = modal;

                try
                {
                    await modal.Result;
                }
                finally
                {
                    // Runs whether the dialog's result completes or throws, so the overlay never
                    // stays after the await ends.
                    pcVm.ConnectionLostOverlay = null;
                }
            }
        }
    }
}
