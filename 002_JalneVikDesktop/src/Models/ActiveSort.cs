using CommunityToolkit.Mvvm.ComponentModel;

namespace JalneVik.Desktop.Models
{
    /// <summary>
    /// A sort the user has added to a list, with its direction; the first one added sorts first.
    /// </summary>
    public partial class ActiveSort : ObservableObject
    {
        public SortOption SortOption { get; }

        [ObservableProperty]
        private SortDirection _direction;

        public ActiveSort(SortOption sortOption, SortDirection direction)
        {
            SortOption = sortOption;
            _direction = direction;
        }

        public void ToggleDirection() =>
            Direction = Direction == SortDirection.Ascending ? SortDirection.Descending : SortDirection.Ascending;

        public override string ToString() =>
            SortOption.DisplayName + (Direction == SortDirection.Ascending ? " ↑" : " ↓");
    }
}
