/*
 * Holds a sort key with its direction, and one page of items with the full count.
 */
namespace JalneVik.Application.DTOs;

public class ListSort
{
	public string Key { get; set; } = string.Empty;
	public bool Descending { get; set; }
}

public class PagedResult<T>
{
	public List<T> Items { get; set; } = new();
	public int TotalCount { get; set; }
}
