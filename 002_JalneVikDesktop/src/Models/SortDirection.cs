/*
 * Two sort directions; Ascending is first, so it is the default value.
 */
namespace JalneVik.Desktop.Models
{
    public enum SortDirection { Ascending, Descending }
}
