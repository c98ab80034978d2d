/*
 * Moves keyboard focus to a control marked with OnOpen when it joins the visual tree or first gets
 * a nonzero width, and to a NextOnSelection target after a list picks an item. Every path ends in
 * Request, which posts a focus attempt to the UI dispatcher and keeps retrying on a timer until
 * the control is attached, visible, enabled and actually focused. On success a TextBox gets all
 * its text selected or its caret placed at the end, depending on SelectAll.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Serilog;
using System;

namespace JalneVik.Desktop.Behaviors
{
    public class AutoFocus
    {
        public static readonly AttachedProperty<bool> OnOpenProperty =
            AvaloniaProperty.RegisterAttached<AutoFocus, Control, bool>("OnOpen");

        public static readonly AttachedProperty<Control> NextOnSelectionProperty =
            AvaloniaProperty.RegisterAttached<AutoFocus, SelectingItemsControl, Control>("NextOnSelection");

        /// <summary>
        /// Defaults to true and is not inherited, so a TextBox has its text selected on focus
        /// unless it sets this to false.
        /// </summary>
        public static readonly AttachedProperty<bool> SelectAllProperty =
            AvaloniaProperty.RegisterAttached<AutoFocus, Control, bool>("SelectAll", true, false);

        static AutoFocus()
        {
            OnOpenProperty.Changed.AddClassHandler<Control>((b, c) =>
            {
                // Handlers are removed before any are added, so setting OnOpen to true twice never
                // subscribes twice, and setting it to false leaves none behind.
                b.AttachedToVisualTree -= OnControlAttached;
                b.SizeChanged -= OnControlSizeChanged;

                if (c.NewValue is bool isOnOpen && isOnOpen)
                {
                    b.AttachedToVisualTree += OnControlAttached;
                    b.SizeChanged += OnControlSizeChanged;

                    // A control that is already in the tree when the property is set will not
                    // raise the attached event again, so focus is requested directly.
                    if (b.IsAttachedToVisualTree())
                        Request(b);
                }
            });

            NextOnSelectionProperty.Changed.AddClassHandler<SelectingItemsControl>((b, c) =>
            {
                b.SelectionChanged -= OnSelectionChanged;

                if (c.NewValue is Control)
                    b.SelectionChanged += OnSelectionChanged;
            });
        }

        public static bool GetSelectAll(Control control)
        {
            return control.GetValue(SelectAllProperty);
        }

        public static void SetSelectAll(Control control, bool value)
        {
            control.SetValue(SelectAllProperty, value);
        }

        public static bool GetOnOpen(Control control)
        {
            return control.GetValue(OnOpenProperty);
        }

        public static void SetOnOpen(Control control, bool value)
        {
            control.SetValue(OnOpenProperty, value);
        }

        public static Control GetNextOnSelection(SelectingItemsControl control)
        {
            return control.GetValue(NextOnSelectionProperty);
        }

        public static void SetNextOnSelection(SelectingItemsControl control, Control value)
        {
            control.SetValue(NextOnSelectionProperty, value);
        }

        private static void OnControlAttached(object? sender, VisualTreeAttachmentEventArgs args)
        {
            if (sender is Control control)
                Request(control);
        }

        private static void OnControlSizeChanged(object? sender, SizeChangedEventArgs args)
        {
            if (sender is Control control)
            {
                // Try to focus only when controls gain actual space.
                if (args.PreviousSize.Width <= 0 && args.NewSize.Width > 0)
                    Request(control);
            }
        }

        private static void OnSelectionChanged(object? sender, SelectionChangedEventArgs args)
        {
            // A selection cleared to null does not move focus.
            if (sender is SelectingItemsControl control && control.SelectedItem != null)
            {
                Control next = GetNextOnSelection(control);
                if (next != null)
                    Request(next);
            }
        }

        public static void Request(Control control, int attempt = 0)
        {
            if (control == null)
                return;

            void FocusControl()
            {
                // Focus is only called once the control is attached, visible and enabled, and
                // success also needs the control or a child to report focus afterwards.
                if (!control.IsAttachedToVisualTree() || 
                    !control.IsEffectivelyVisible || 
                    !control.IsEffectivelyEnabled ||
                    !control.Focus() ||
                    !(control.IsFocused || control.IsKeyboardFocusWithin))
                {
                    // Attempts 0 to 19 each schedule one more try 25 ms later through Request, so
                    // up to 21 tries span about half a second before attempt 20 logs and gives up.
                    if (attempt < 20)
                    {
                        DispatcherTimer.RunOnce(() => Request(control, attempt + 1), TimeSpan.FromMilliseconds(25));
                    }
                    else
                    {
                        Log.Debug(@"Autofocus attempts timeout for {0} {1}", control.GetType().Name, control.Name);
                    }

                    return;
                }

                if (control is TextBox tb)
                {
                    // For Text "abc" with SelectAll false the caret goes to 3, and a null Text
                    // gives 0.
                    if (AutoFocus.GetSelectAll(tb))
                        tb.SelectAll();
                    else
                        tb.CaretIndex = tb.Text?.Length ?? 0;
                }
            }

            // The attempt runs later at Background priority, after higher-priority dispatcher
            // work, rather than inside the event that asked for it.
            Dispatcher.UIThread.Post(FocusControl, DispatcherPriority.Background);
        }
    }
}
