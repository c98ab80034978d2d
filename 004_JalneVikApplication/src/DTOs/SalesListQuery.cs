/*
 * Request and result shapes for a sales list: a non-nullable date range, a deleted-only switch,
 * search text, payment type and status filters, sorts and paging, returning report rows with
 * revenue and count totals, including figures for today.
 */
using System;
using System.Collections.Generic;

namespace JalneVik.Application.DTOs
{
    public class SalesListQuery
    {
        public DateTime StartDate { get; set; }
        public DateTime EndDate   { get; set; }

        public bool OnlyDeleted { get; set; }

        public string? Search { get; set; }

        /// <summary>
        /// PaymentType and Status start as SalesListValues.All rather than null.
        /// </summary>
        public string? PaymentType { get; set; } = SalesListValues.All;

        public string? Status { get; set; } = SalesListValues.All;

        public List<ListSort> Sorts { get; set; } = new();

        public int Page     { get; set; } = 1;
        public int PageSize { get; set; } = 20;
    }

    public class SalesListPage
    {
        public List<SalesReportDto> Items { get; set; } = new();
        public int TotalCount { get; set; }

        public decimal TotalRevenue { get; set; }

        public int SalesCount { get; set; }

        public decimal TodayRevenue { get; set; }

        public int TodaySalesCount { get; set; }
    }
}
