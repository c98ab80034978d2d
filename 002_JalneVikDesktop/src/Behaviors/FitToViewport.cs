/*
 * Keeps the content of a ScrollViewer as wide as its viewport minus the content's margins, so the
 * content fills the visible width. Setting Content to true hooks the viewer's property changes and
 * fits once right away.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Layout;
using Avalonia.Threading;
using Avalonia.VisualTree;
using System;
using System.Linq;

namespace JalneVik.Desktop.Behaviors
{
    public class FitToViewport
    {
        public static readonly AttachedProperty<bool> ContentProperty =
            AvaloniaProperty.RegisterAttached<FitToViewport, ScrollViewer, bool>("Content");

        static FitToViewport()
        {
            ContentProperty.Changed.AddClassHandler<ScrollViewer>((b, c) =>
            {
                if (c.NewValue is bool isContent && isContent)
                {
                    b.PropertyChanged += (sender, e) =>
                    {
                        // Refits when the viewport resizes or the content is replaced.
                        if (e.Property == ScrollViewer.ViewportProperty || e.Property == ContentControl.ContentProperty)
                            Fit(b);
                    };

                    Fit(b);
                }
            });
        }

        public static bool GetContent(ScrollViewer scroll)
        {
            return scroll.GetValue(ContentProperty);
        }

        public static void SetContent(ScrollViewer scroll, bool value)
        {
            scroll.SetValue(ContentProperty, value);
        }

        public static void Fit(ScrollViewer scroll)
        {
            if (scroll.Content is not Control content || scroll.Viewport.Width <= 0)
                return;

            // A viewport 400.7 wide with margins of 8 and 8 gives floor(384.7) = 384, but a
            // MinWidth of 500 would win and give 500.
            double width = Math.Max(content.MinWidth, Math.Floor(scroll.Viewport.Width - content.Margin.Left - content.Margin.Right));
            // A NaN Width means no width has been set yet. Otherwise a change of half a pixel or
            // less is ignored, so repeated viewport notifications don't rewrite the same width.
            if (!double.IsNaN(content.Width) && Math.Abs(content.Width - width) <= 0.5)
                return;

            content.Width = width;

            // Re-measure content tree
            Dispatcher.UIThread.Post(() =>
            {
                foreach (var control in content.GetVisualDescendants().OfType<Layoutable>().Prepend(content))
                {
                    control.InvalidateMeasure();
                }
            }, DispatcherPriority.Background);
        }
    }
}
