/*
 * One page of additional expense entities, with a total count and total amount alongside; Items
 * starts as an empty list.
 */
using System.Collections.Generic;
using JalneVik.Core.Entities;

namespace JalneVik.Application.DTOs
{
    public class ExpenseListPage
    {
        public List<AdditionalExpense> Items { get; set; } = new();
        public int TotalCount { get; set; }
        public decimal TotalAmount { get; set; }
    }
}
