/*
 * Filter and paging input for an expense list: optional date range, category and search text, with
 * Page defaulting to 1 and PageSize to 25.
 */
using System;

namespace JalneVik.Application.DTOs
{
    public class ExpenseListQuery
    {
        public DateTime? StartDate    { get; set; }
        public DateTime? EndDate      { get; set; }
        public string?   Category     { get; set; }
        public string?   Search       { get; set; }
        public int       Page         { get; set; } = 1;
        public int       PageSize     { get; set; } = 25;
    }
}
