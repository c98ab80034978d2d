/*
 * Implements an infinite-scroll activity list. The host binds the items, a details command and a
 * next-page command, and the scroll handler runs the next-page command whenever the viewer nears
 * its bottom. All state lives in the three styled properties, so the control keeps no paging flags
 * of its own.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Interactivity;
using System.Collections;
using System.Windows.Input;

namespace JalneVik.Desktop.Controls
{
    public partial class ActivityTimelineControl : UserControl
    {
        public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
            AvaloniaProperty.Register<ActivityTimelineControl, IEnumerable?>(nameof(ItemsSource));

        public static readonly StyledProperty<ICommand?> DetailsCommandProperty =
            AvaloniaProperty.Register<ActivityTimelineControl, ICommand?>(nameof(DetailsCommand));

        public static readonly StyledProperty<ICommand?> LoadNextPageCommandProperty =
            AvaloniaProperty.Register<ActivityTimelineControl, ICommand?>(nameof(LoadNextPageCommand));

        public IEnumerable? ItemsSource
        {
            get => GetValue(ItemsSourceProperty);
            set => SetValue(ItemsSourceProperty, value);
        }

        public ICommand? DetailsCommand
        {
            get => GetValue(DetailsCommandProperty);
            set => SetValue(DetailsCommandProperty, value);
        }

        public ICommand? LoadNextPageCommand
        {
            get => GetValue(LoadNextPageCommandProperty);
            set => SetValue(LoadNextPageCommandProperty, value);
        }

        public ActivityTimelineControl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Example: an extent of 1000 and a viewport of 600 give a maxScroll of 400. At offset 370
        /// the distance is 30, which is under the 40-unit band, so a page is requested. Every
        /// scroll event inside the band asks again, so CanExecute is the only guard against
        /// repeated loads.
        /// </summary>
        private void ActivityScroll_ScrollChanged(object? sender, ScrollChangedEventArgs e)
        {
            if (sender is ScrollViewer scroll)
            {
                var maxScroll = scroll.Extent.Height - scroll.Viewport.Height;
                // Content that fits the viewport leaves maxScroll at zero or below, so nothing
                // loads until the list outgrows the visible height.
                if (maxScroll > 0)
                {
                    var distanceToEnd = maxScroll - scroll.Offset.Y;
                    if (distanceToEnd < 40)
                    {
                        if (LoadNextPageCommand?.CanExecute(null) == true)
                            LoadNextPageCommand.Execute(null);
                    }
                }
            }
        }
    }
}
