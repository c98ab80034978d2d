/*
 * Recomputes a shared set of font-size, padding and dimension values from a window's size and a
 * user font-size setting, and writes them into Application.Current.Resources under fixed keys.
 * Windows are registered and held weakly. Resize events are debounced through one shared 100 ms
 * timer, after which every live registered window is rescaled. The Opened event and the two
 * setting setters rescale at once. Every window writes the same global keys, so the window
 * processed last in a pass decides the stored values. ScalingChanged subscribers are then
 * notified, and each window gets one delayed pass that makes its text blocks re-measure.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Threading;
using Avalonia.VisualTree;

namespace JalneVik.Desktop.Services
{
    /// <summary>
    /// Global responsive layout manager that handles scaling based on window size.
    /// - Scales fonts and paddings based on window dimensions
    /// - Applies minimum/maximum limits
    /// </summary>
    public static class ResponsiveLayoutManager
    {
        /// <summary>
        /// Attached property to store the original font size of a control.
        /// </summary>
        public static readonly AttachedProperty<double> OriginalFontSizeProperty =
            AvaloniaProperty.RegisterAttached<Control, double>(
                "OriginalFontSize", typeof(ResponsiveLayoutManager), double.NaN);

        /// <summary>
        /// Returns NaN for any control on which the value was never set, because NaN is the
        /// registered default.
        /// </summary>
        public static double GetOriginalFontSize(Control element) => element.GetValue(OriginalFontSizeProperty);
        public static void SetOriginalFontSize(Control element, double value) => element.SetValue(OriginalFontSizeProperty, value);

        /// <summary>
        /// Created lazily on the first resize and then reused for every registered window, so
        /// bursts of resizes across windows share one countdown.
        /// </summary>
        private static DispatcherTimer? _resizeDebounceTimer;
        /// <summary>
        /// Backing delegate for ScalingChanged. The custom add/remove accessors swap it atomically
        /// instead of using a lock.
        /// </summary>
        private static EventHandler? _globalScalingChanged;
        /// <summary>
        /// Weak references let a closed window be collected even while it is registered;
        /// TriggerGlobalUpdate prunes entries whose target is gone.
        /// </summary>
        private static readonly List<WeakReference<Window>> _registeredWindows = new List<WeakReference<Window>>();

        /// <summary>
        /// Any value other than the two strings matched in GetScaleFactor gives a factor of 1.0, so
        /// this default and unknown strings behave the same.
        /// </summary>
        private static string _fontSizeSetting = "Normál";
        private static bool _isAutoResponsive = true;

        /// <summary>
        /// User selected font size setting: "Imált" (Imalt), "Normál" (Normal), "Nagy" (Nagy)
        /// </summary>
        public static string FontSizeSetting
        {
            get => _fontSizeSetting;
            set
            {
                // Ordinal string comparison, so assigning the current value again does not start a
                // rescale.
                if (_fontSizeSetting != value)
                {
                    _fontSizeSetting = value;
                    TriggerGlobalUpdate();
                }
            }
        }

        /// <summary>
        /// Whether automatic size adaptation based on window dimensions is enabled.
        /// </summary>
        public static bool IsAutoResponsive
        {
            get => _isAutoResponsive;
            set
            {
                if (_isAutoResponsive != value)
                {
                    // Turning this off makes the next pass use a dynamic scale of 1.0, and
                    // ScheduleScaling then ignores resizes entirely.
                    _isAutoResponsive = value;
                    TriggerGlobalUpdate();
                }
            }
        }

        // Store dynamic extra scale factor
        private static double _dynamicExtraScale = 1.0;

        /// <summary>
        /// Registers a window to be automatically monitored for resize/layout events.
        /// </summary>
        public static void RegisterWindow(Window window)
        {
            // No duplicate check: registering the same window twice adds a second entry and a
            // second set of handlers, so each pass scales it twice.
            _registeredWindows.Add(new WeakReference<Window>(window));

            // Resizes go through the debounce timer, while opening scales at once so the first
            // frame already uses window-based values.
            window.SizeChanged += (s, e) => ScheduleScaling(window);
            window.Opened += (s, e) => ApplyScaling(window);

            // A window that is already shown will not raise Opened again, so it is scaled here
            // instead.
            if (window.IsVisible)
            {
                ApplyScaling(window);
            }
        }

        /// <summary>
        /// Keyed weakly by window, so each window is hooked at most once without the table keeping
        /// it alive.
        /// </summary>
        private static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Window, object> _maximizedHookedWindows = new System.Runtime.CompilerServices.ConditionalWeakTable<Window, object>();

        private static void HookMaximizeToggle(Window window)
        {
            if (_maximizedHookedWindows.TryGetValue(window, out _)) return;
            _maximizedHookedWindows.Add(window, new object());

            // Each window gets its own 500 ms timer. It starts on the first ApplyScaling for that
            // window and stops itself on its first tick, so it runs once per window, not on every
            // maximize or restore.
            var timer = new Avalonia.Threading.DispatcherTimer { Interval = TimeSpan.FromMilliseconds(500) };
            timer.Tick += (t, e) =>
            {
                timer.Stop();
                try
                {
                    // Neutralize PendingUpdate by jittering alignment values which forces Avalonia to recompute measurement
                    foreach (var textBlock in window.GetVisualDescendants().OfType<TextBlock>())
                    {
                        // Setting TextAlignment to a different value and then back invalidates the
                        // block's measurement, yet leaves the original alignment in place.
                        var alignment = textBlock.TextAlignment;
                        textBlock.TextAlignment = alignment == Avalonia.Media.TextAlignment.End
                            ? Avalonia.Media.TextAlignment.Start
                            : Avalonia.Media.TextAlignment.End;
                        textBlock.TextAlignment = alignment;
                    }
                }
                catch (Exception ex)
                {
                    // A failure here is only logged; the timer is already stopped, so it is not
                    // retried.
                    Serilog.Log.Warning(ex, "Exception during maximize-toggle localized measurement recalculation.");
                }
            };
            timer.Start();
        }

        /// <summary>
        /// Debounces resize events before updating all registered windows.
        /// </summary>
        private static void ScheduleScaling(Window window)
        {
            // While automatic scaling is off, resizes are dropped rather than queued, so nothing
            // runs when it is turned back on until the setter triggers a pass.
            if (!_isAutoResponsive) return;

            if (_resizeDebounceTimer == null)
            {
                _resizeDebounceTimer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
                _resizeDebounceTimer.Tick += (t, e) =>
                {
                    // Stopping inside the tick makes the timer fire once per burst instead of
                    // every 100 ms.
                    _resizeDebounceTimer.Stop();
                    TriggerGlobalUpdate();
                };
            }

            // Stop then Start restarts the countdown: with resize events every 30 ms the update
            // keeps being postponed and runs 100 ms after the last one, rescaling all windows, not
            // only the resized one.
            _resizeDebounceTimer.Stop();
            _resizeDebounceTimer.Start();
        }

        /// <summary>
        /// Active manual font size factor
        /// </summary>
        public static double ManualScaleFactor => GetScaleFactor();

        /// <summary>
        /// Global event raised when font size or scaling setting changes.
        /// </summary>
        public static event EventHandler? ScalingChanged
        {
            // Reads the current delegate, builds the combined one and publishes it only if no
            // other thread replaced the field meanwhile; otherwise it retries.
            add
            {
                EventHandler? handler;
                EventHandler? newHandler;
                do
                {
                    handler = _globalScalingChanged;
                    newHandler = (EventHandler?)Delegate.Combine(handler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref _globalScalingChanged, newHandler, handler) != handler);
            }
            // Same retry pattern as add; removing a handler that is not subscribed leaves the list
            // unchanged.
            remove
            {
                EventHandler? handler;
                EventHandler? newHandler;
                do
                {
                    handler = _globalScalingChanged;
                    newHandler = (EventHandler?)Delegate.Remove(handler, value);
                } while (System.Threading.Interlocked.CompareExchange(ref _globalScalingChanged, newHandler, handler) != handler);
            }
        }

        /// <summary>
        /// Triggers scaling updates across all registered windows
        /// </summary>
        public static void TriggerGlobalUpdate()
        {
            // Iterating backwards keeps RemoveAt from shifting entries not yet visited, and makes
            // index 0 the last window applied, so its size decides the final resource values.
            for (int i = _registeredWindows.Count - 1; i >= 0; i--)
            {
                if (_registeredWindows[i].TryGetTarget(out var window))
                {
                    ApplyScaling(window);
                }
                else
                {
                    _registeredWindows.RemoveAt(i);
                }
            }
            // Raised once after all windows are processed, with a null sender because the class is
            // static.
            _globalScalingChanged?.Invoke(null, EventArgs.Empty);
        }

        /// <summary>
        /// Gets the font scale multiplier from the manual setting.
        /// Normál = 1.0 (full DPI), Imalt = 0.85 (compact), Nagy = 1.18 (large).
        /// </summary>
        private static double GetScaleFactor()
        {
            // Exact, case-sensitive match: "Nagy" gives 1.18 and anything unrecognised, including
            // the default "Normál", gives 1.0.
            return FontSizeSetting switch
            {
                "Imált" => 0.85,
                "Nagy" => 1.18,
                _ => 1.0
            };
        }

        /// <summary>
        /// Applies responsive scaling to the application resources based on the current window size.
        /// </summary>
        private static void ApplyScaling(Window window)
        {
            // Any exception in the calculation or resource writes is logged and swallowed, so some
            // keys may already be updated when it stops.
            try
            {
                double dynamicScale = 1.0;

                // 1. Calculate dynamic scale based on Window Size
                if (IsAutoResponsive)
                {
                    double width = window.Bounds.Width;
                    double height = window.Bounds.Height;

                    // Before layout a window can report zero bounds; the neutral 1.0 is used
                    // instead of the formula's negative result.
                    if (width > 0 && height > 0)
                    {
                        // Scale grows 0.45 per extra 1280 px of width and 0.65 per extra 800 px of
                        // height. At 1920x1080, w = 1.225 and h = 1.2275; at 1024x600, w = 0.91
                        // and h = 0.8375.
                        double wScale = 1.0 + (width - 1280.0) / 1280.0 * 0.45;
                        double hScale = 1.0 + (height - 800.0) / 800.0 * 0.65;

                        // The smaller factor wins so the tighter dimension governs; 1024x600 gives
                        // 0.8375, while anything outside 0.72 to 1.35 is clamped.
                        dynamicScale = Math.Min(wScale, hScale);

                        if (dynamicScale < 0.72) dynamicScale = 0.72;
                        if (dynamicScale > 1.35) dynamicScale = 1.35;
                    }
                    else
                    {
                        dynamicScale = 1.0;
                    }
                }
                else
                {
                    dynamicScale = 1.0;
                }

                // Holds the dynamic factor of whichever window was processed most recently in a
                // pass.
                _dynamicExtraScale = dynamicScale;

                // 2. Get manual font size scale factor
                double manualScale = GetScaleFactor() * dynamicScale;

                // Calculate scaled font sizes
                double fontSizeNormal = Math.Round(13.0 * manualScale, 1);
                // The user factor and window factor multiply before rounding to one decimal. With
                // "Nagy" at 1920x1080, 1.18 × 1.225 = 1.4455, so Medium is 15 × 1.4455 = 21.7,
                // later clamped to 19.
                double fontSizeMedium = Math.Round(15.0 * manualScale, 1);
                double fontSizeLarge = Math.Round(14.0 * manualScale, 1);
                double fontSizeVerySmall = Math.Round(11.0 * manualScale, 1);
                double fontSizeSmall = Math.Round(11.0 * manualScale, 1);
                double fontSizeTitle = Math.Round(24.0 * manualScale, 1);
                double fontSizeSubtitle = Math.Round(20.0 * manualScale, 1);
                double fontSizeSectionHeader = Math.Round(16.0 * manualScale, 1);
                double fontSizeButton = Math.Round(14.0 * manualScale, 1);
                double fontSizeInput = Math.Round(13.0 * manualScale, 1);
                double fontSizeCaption = Math.Round(11.0 * manualScale, 1);
                double fontSizePrimary12 = Math.Round(10.0 * manualScale, 1);
                double fontSizeHero = Math.Round(42.0 * manualScale, 1);
                double fontSizeDisplay = Math.Round(38.0 * manualScale, 1);
                double fontSizeDisplayLarge = Math.Round(40.0 * manualScale, 1);

                // Apply font sizes with reasonable limits to prevent unreadably small or wastefully large fonts
                if (fontSizeNormal < 9.0) fontSizeNormal = 9.0;
                // Each size has its own floor and ceiling applied after rounding, so extreme
                // windows or settings end at these fixed bounds.
                if (fontSizeNormal > 16.0) fontSizeNormal = 16.0;

                if (fontSizeMedium < 10.5) fontSizeMedium = 10.5;
                if (fontSizeMedium > 19.0) fontSizeMedium = 19.0;

                if (fontSizeLarge < 10.0) fontSizeLarge = 10.0;
                if (fontSizeLarge > 18.0) fontSizeLarge = 18.0;

                if (fontSizeVerySmall < 8.0) fontSizeVerySmall = 8.0;
                if (fontSizeVerySmall > 14.0) fontSizeVerySmall = 14.0;

                if (fontSizeSmall < 8.0) fontSizeSmall = 8.0;
                if (fontSizeSmall > 14.0) fontSizeSmall = 14.0;

                if (fontSizeTitle < 16.0) fontSizeTitle = 16.0;
                if (fontSizeTitle > 38.0) fontSizeTitle = 38.0;

                if (fontSizeSubtitle < 14.0) fontSizeSubtitle = 14.0;
                if (fontSizeSubtitle > 30.0) fontSizeSubtitle = 30.0;

                if (fontSizeSectionHeader < 12.0) fontSizeSectionHeader = 12.0;
                if (fontSizeSectionHeader > 24.0) fontSizeSectionHeader = 24.0;

                if (fontSizeButton < 10.0) fontSizeButton = 10.0;
                if (fontSizeButton > 20.0) fontSizeButton = 20.0;

                if (fontSizeInput < 9.0) fontSizeInput = 9.0;
                if (fontSizeInput > 18.0) fontSizeInput = 18.0;

                if (fontSizeCaption < 8.0) fontSizeCaption = 8.0;
                if (fontSizeCaption > 16.0) fontSizeCaption = 16.0;

                if (fontSizePrimary12 < 7.0) fontSizePrimary12 = 7.0;
                if (fontSizePrimary12 > 14.0) fontSizePrimary12 = 14.0;

                if (fontSizeHero < 26.0) fontSizeHero = 26.0;
                if (fontSizeHero > 52.0) fontSizeHero = 52.0;

                if (fontSizeDisplay < 22.0) fontSizeDisplay = 22.0;
                if (fontSizeDisplay > 46.0) fontSizeDisplay = 46.0;

                if (fontSizeDisplayLarge < 26.0) fontSizeDisplayLarge = 26.0;
                if (fontSizeDisplayLarge > 50.0) fontSizeDisplayLarge = 50.0;

                // Without a current Application the computed values are discarded and the
                // per-window text re-measure hook is not installed.
                var app = Avalonia.Application.Current;
                if (app != null)
                {
                    // 3. Update font sizes
                    app.Resources["FontSizeNormal"] = fontSizeNormal;
                    // Replacing a value under an existing key lets controls that use these keys as
                    // dynamic resources pick up the new size without being rebuilt.
                    app.Resources["FontSizeMedium"] = fontSizeMedium;
                    app.Resources["FontSizeLarge"] = fontSizeLarge;
                    app.Resources["FontSizeVerySmall"] = fontSizeVerySmall;
                    app.Resources["FontSizeSmall"] = fontSizeSmall;
                    app.Resources["FontSizeTitle"] = fontSizeTitle;
                    app.Resources["FontSizeSubtitle"] = fontSizeSubtitle;
                    app.Resources["FontSizeSectionHeader"] = fontSizeSectionHeader;
                    app.Resources["FontSizeButton"] = fontSizeButton;
                    app.Resources["FontSizeInput"] = fontSizeInput;
                    app.Resources["FontSizeCaption"] = fontSizeCaption;
                    app.Resources["FontSizePrimary12"] = fontSizePrimary12;
                    app.Resources["FontSizeHero"] = fontSizeHero;
                    app.Resources["FontSizeDisplay"] = fontSizeDisplay;
                    app.Resources["FontSizeDisplayLarge"] = fontSizeDisplayLarge;

                    // 4. Update common layout spacing resources & dimensions
                    double chartWidth = Math.Round(System.Math.Max(850.0, System.Math.Min(1200.0, 950.0 * manualScale)), 1);
                    // Min caps the value and Max then raises it, so the result lies between 850
                    // and 1200: at a scale of 0.85, 950 × 0.85 = 807.5 becomes 850.
                    app.Resources["ConsoleChartWidth"] = chartWidth;

                    double chartHeight = Math.Round(System.Math.Max(580.0, System.Math.Min(800.0, 620.0 * manualScale)), 1);
                    app.Resources["ConsoleViewHeight"] = chartHeight;

                    double qrSize = Math.Round(System.Math.Max(300.0, System.Math.Min(450.0, 340.0 * manualScale)), 1);
                    app.Resources["ConsoleQrSize"] = qrSize;

                    double telemetryWidth = Math.Round(System.Math.Max(700.0, System.Math.Min(1100.0, 750.0 * manualScale)), 1);
                    app.Resources["ConsoleTelemetryWidth"] = telemetryWidth;

                    double consoleTabWidth = Math.Round(System.Math.Max(200.0, System.Math.Min(350.0, 230.0 * manualScale)), 1);
                    app.Resources["ConsoleTabWidth"] = consoleTabWidth;

                    // These paddings scale without bounds, unlike the dimensions around them.
                    app.Resources["ControlPadding"] = new Thickness(Math.Round(18.0 * manualScale, 1), Math.Round(10.0 * manualScale, 1));
                    app.Resources["InputPadding"] = new Thickness(Math.Round(16.0 * manualScale, 1), Math.Round(8.0 * manualScale, 1));
                    double inputHeight = Math.Round(System.Math.Max(12.0, 32.0 * manualScale), 1);
                    double inputPaddingV = Math.Round(System.Math.Max(6.0, 8.0 * manualScale), 1);
                    // Thickness order is left, top, right, bottom, with the computed height used
                    // as horizontal padding: at scale 1.0 this is (32, 0, 32, 8).
                    app.Resources["InputPaddingDefault"] = new Thickness(inputHeight, 0, inputHeight, inputPaddingV);

                    double buttonHeight = Math.Round(System.Math.Max(10.0, 24.0 * manualScale), 1);
                    // Horizontal padding is the computed value and vertical is three quarters of
                    // it, so at scale 1.0 it is 24 by 18.
                    app.Resources["ButtonPaddingDefault"] = new Thickness(buttonHeight, Math.Round(buttonHeight * 0.75, 1));

                    // The border, radius and toggle margin are fixed and do not follow the scale.
                    app.Resources["HairlineBorderThickness"] = new Thickness(0, 0, 0, 1);
                    double radius = 4.0;
                    app.Resources["ControlRadius"] = new CornerRadius(radius);

                    double cardPadding = Math.Round(System.Math.Max(10.0, 24.0 * manualScale), 1);
                    // Same three-quarter ratio as the button padding, with a 10 px floor.
                    app.Resources["CardPaddingSmall"] = new Thickness(cardPadding, Math.Round(cardPadding * 0.75, 1));

                    double standardCardWidth = Math.Round(System.Math.Max(85.0, System.Math.Min(160.0, 130.0 * manualScale)), 1);
                    app.Resources["StandardCardWidth"] = standardCardWidth;

                    double indicatorSize = Math.Round(System.Math.Max(36.0, System.Math.Min(60.0, 52.0 * manualScale)), 1);
                    app.Resources["IndicatorSize"] = indicatorSize;

                    double checkIconSize = Math.Round(System.Math.Max(18.0, System.Math.Min(32.0, 26.0 * manualScale)), 1);
                    app.Resources["CheckIconSize"] = checkIconSize;

                    double toggleFontSize = Math.Round(System.Math.Max(6.0, 14.0 * manualScale), 1);
                    app.Resources["ToggleSwitchMargin"] = new Thickness(0);
                    app.Resources["FontSizeToggle"] = toggleFontSize;

                    // 5. Dashboard Grid Columns dynamically adapt based on window width
                    int gridCols = 4; // Default: 4 columns
                    // Thresholds scale with the user setting only, not the window factor, and are
                    // checked from widest to narrowest so the last match wins. With "Nagy" (1.18)
                    // they become 1652, 1156.4 and 767, so a 1500 px window gets 3 columns, while
                    // under "Normál" it gets 4.
                    double windowWidth = window.Bounds.Width;
                    if (windowWidth > 0)
                    {
                        double factor = GetScaleFactor();
                        if (windowWidth < 1400 * factor) gridCols = 3;
                        if (windowWidth < 980 * factor) gridCols = 2;
                        if (windowWidth < 650 * factor) gridCols = 1;
                    }
                    // Stored as an int; a zero-width window keeps the default of 4.
                    app.Resources["DashboardGridColumns"] = gridCols;

                    // Hook maximize/restore toggle fix
                    HookMaximizeToggle(window);
                }
            }
            catch (Exception ex)
            {
                // Errors are logged rather than thrown, so one failing window does not stop the
                // rest of the pass.
                Serilog.Log.Error(ex, "Error applying responsive global scaling.");
            }
        }
    }
}
