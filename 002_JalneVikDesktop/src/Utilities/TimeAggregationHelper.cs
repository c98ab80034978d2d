/*
 * Turns raw sales and price points into day, week, month or year buckets for charting.
 * GetBestGrouping picks the granularity from the range length. AggregateSalesTrend or
 * AggregatePriceHistory then groups points by the GetPeriodKey string and returns them sorted by
 * date. GetLabel formats each result using that same granularity.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JalneVik.Application.DTOs;

namespace JalneVik.Desktop.Utilities
{
    public static class TimeAggregationHelper
    {
        public enum GroupingType { Day, Week, Month, Year }

        /// <summary>
        /// Fractional days count and the limits are inclusive, so a 35-day span stays daily and a
        /// 35.5-day span becomes weekly.
        /// </summary>
        public static GroupingType GetBestGrouping(DateTime start, DateTime end)
        {
            var days = (end - start).TotalDays;
            if (days <= 35) return GroupingType.Day;
            if (days <= 185) return GroupingType.Week;
            if (days <= 730) return GroupingType.Month;
            return GroupingType.Year;
        }

        public static List<SalesTrendPointDto> AggregateSalesTrend(List<SalesTrendPointDto> rawData, GroupingType grouping)
        {
            if (rawData == null || !rawData.Any()) return new List<SalesTrendPointDto>();
            // Daily grouping only sorts, and points on the same day are not merged.
            if (grouping == GroupingType.Day) return rawData.OrderBy(x => x.Date).ToList();

            // The bucket's date is its earliest actual point, which can fall after the calendar
            // start of the week or month.
            return rawData
                .GroupBy(x => GetPeriodKey(x.Date, grouping))
                .Select(g => new SalesTrendPointDto
                {
                    Date = g.Min(x => x.Date), // Use start of period as the date
                    Sales = g.Sum(x => x.Sales),
                    Profit = g.Sum(x => x.Profit),
                    Returns = g.Sum(x => x.Returns)
                })
                .OrderBy(x => x.Date)
                .ToList();
        }

        public static List<PricePointDto> AggregatePriceHistory(List<PricePointDto> rawData, GroupingType grouping)
        {
            if (rawData == null || !rawData.Any()) return new List<PricePointDto>();
            if (grouping == GroupingType.Day) return rawData.OrderBy(x => x.Date).ToList();

            // Non-positive prices are left out, so sell prices 0, 10 and 20 average to 15.
            // DefaultIfEmpty gives 0 when none remain, since Average throws on an empty sequence.
            return rawData
                .GroupBy(x => GetPeriodKey(x.Date, grouping))
                .Select(g => new PricePointDto
                {
                    Date = g.Min(x => x.Date),
                    SellPrice = g.Where(x => x.SellPrice > 0).Select(x => x.SellPrice).DefaultIfEmpty(0).Average(), // Avg Sell
                    BuyPrice = g.Where(x => x.BuyPrice > 0).Select(x => x.BuyPrice).DefaultIfEmpty(0).Average()  // Avg Buy
                })
                .OrderBy(x => x.Date)
                .ToList();
        }

        public static string GetLabel(DateTime date, GroupingType grouping)
        {
            // The week number uses the same culture calendar and Monday, first-four-day rule as
            // GetPeriodKey.
            return grouping switch
            {
                GroupingType.Day => date.ToString("dd MMM"),
                GroupingType.Week => "W" + System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday) + " - " + date.ToString("MMM"),
                GroupingType.Month => date.ToString("MMM yyyy"),
                GroupingType.Year => date.ToString("yyyy"),
                _ => date.ToString("dd MMM")
            };
        }
        
        // This helper generates a consistent key based on the period start.
        private static string GetPeriodKey(DateTime date, GroupingType grouping)
        {
             // The year prefix keeps equal week or month numbers from different years apart.
             return grouping switch
            {
                GroupingType.Week => $"{date.Year}-W{System.Globalization.CultureInfo.CurrentCulture.Calendar.GetWeekOfYear(date, System.Globalization.CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday)}",
                GroupingType.Month => $"{date.Year}-M{date.Month}",
                GroupingType.Year => $"{date.Year}",
                _ => date.ToString("yyyy-MM-dd")
            };
        }
    }
}
