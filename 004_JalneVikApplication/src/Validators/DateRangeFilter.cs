/*
 * Holds an optional start and end date for filtering by range.
 */
using FluentValidation;
using System;

namespace JalneVik.Application.Validators
{
    public class DateRangeFilter
    {
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
    }
}
