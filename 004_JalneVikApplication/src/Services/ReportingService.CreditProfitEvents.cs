/*
 * Builds dated profit events for credit invoices in a reporting window, so their profit is
 * recognised as it is collected rather than when sold. One query picks active credit invoices
 * dated up to the window's end that were sold, returned or paid in the window; two more load their
 * returns and payment allocations. Negative events offset each invoice's gross profit and return
 * effects, and positive events add profit back, in full when nothing is left owed or in steps as
 * allocations accumulate. Only events dated inside the window are returned.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Application.Helpers;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Application.Services;

public partial class ReportingService : IReportingService
{
    private static async Task<List<ProfitEvent>> GetCreditProfitEventsAsync(JalneVikDbContext db, DateTime from, DateTime toInclusive)
    {
        // Both ends of the window are inclusive.
        bool InPeriod(DateTime d) => d >= from && d <= toInclusive;

        var profitRule = await LoadCreditProfitRuleAsync(db);
        // When the rule says nothing is collected, no queries run and the result is empty.
        if (!profitRule.AnyCollected) return new List<ProfitEvent>();

        // 1) اجلب v0 لكل الفواتير العالقة في الفترة أو بعدها
        var invHeadAll = await db.Invoices.AsNoTracking()
            .Where(i => i.PaymentType == PaymentType.Credit && i.Status == InvoiceStatus.Active && !i.IsDeleted
                && i.Date <= toInclusive)
            .Where(i => i.Date >= from
                || db.InvoiceReturns.Any(r => r.InvoiceId == i.Id && r.ReturnDate >= from && r.ReturnDate <= toInclusive)
                || db.PaymentAllocations.Any(a => a.InvoiceId == i.Id
                                               && (db.DebtPayments.Any(p => p.Id == a.DebtPaymentId
                                                                        && p.PaymentDate >= from && p.PaymentDate <= toInclusive)
                                                   || db.DebtAdjustments.Any(d => d.Id == a.CreditAdjustmentId
                                                                              && d.Date >= from && d.Date <= toInclusive))))
            .Select(i => new
            {
                i.Id,
                i.Date,
                i.Total,
                i.ReturnedAmount,
                Gross = (i.Total - i.ExtraChargeAmount + i.ExtraChargeProfit) - i.Items.Sum(it => it.CostPrice * it.Quantity)
            })
            .ToListAsync();

        // Keeps only invoices whose date the loaded profit rule applies to.
        var invHead = invHeadAll.Where(i => profitRule.Apply(i.Date)).ToList();
        if (invHead.Count == 0) return new List<ProfitEvent>();

        var invHeadIds = invHead.Select(i => i.Id).ToList();
        // A null start means every recorded return effect counts.
        var returnEffectSince = await GetReturnProfitEffectStartAsync(db);

        // 2) مرتجعات هذه الفواتير (للتوزيع الزمني)
        var retsAll = await db.InvoiceReturns.AsNoTracking()
            .Where(r => invHeadIds.Contains(r.InvoiceId))
            .Select(r => new { r.InvoiceId, r.ReturnDate, r.Amount, r.ProfitEffect })
            .ToListAsync();
        // A return counts with zero effect when it has no recorded effect or falls before the
        // start date.
        var retsByInvoice = retsAll
            .Select(r => new
            {
                r.InvoiceId,
                r.ReturnDate,
                Effect = r.ProfitEffect.HasValue && (returnEffectSince == null || r.ReturnDate >= returnEffectSince.Value)
                    ? r.ProfitEffect.Value
                    : 0m
            })
            .ToLookup(r => r.InvoiceId);

        // 3) تخصيصات التسديد لهذه الفواتير
        var allocsAll = await db.PaymentAllocations.AsNoTracking()
            .Where(a => a.InvoiceId != null && invHeadIds.Contains(a.InvoiceId.Value))
            .Select(a => new
            {
                InvoiceId = a.InvoiceId.Value,
                a.Id,
                a.Amount,
                PaymentDate = db.DebtPayments
                    .Where(p => p.Id == a.DebtPaymentId).Select(p => (DateTime?)p.PaymentDate).FirstOrDefault(),
                CreditDate = db.DebtAdjustments
                    .Where(d => d.Id == a.CreditAdjustmentId).Select(d => (DateTime?)d.Date).FirstOrDefault()
            })
            .ToListAsync();
        var allocsByInvoice = allocsAll.ToLookup(a => a.InvoiceId);

        // 4) توزيع ربح كل فاتورة على الفترات الفرعية
        var events = new List<ProfitEvent>();

        foreach (var inv in invHead)
        {
            var retsIn = retsByInvoice[inv.Id].ToList();

            // The sale and each in-window return are booked as negatives here; the positive events
            // below add the profit back as it is collected.
            if (InPeriod(inv.Date))
                events.Add(new ProfitEvent(inv.Date, -inv.Gross));

            foreach (var r in retsIn.Where(r => InPeriod(r.ReturnDate)))
                events.Add(new ProfitEvent(r.ReturnDate, -r.Effect));

            // Running gross profit after all returns, wherever they fall, since collection shares
            // are taken of this figure.
            decimal gross = inv.Gross + retsIn.Sum(r => r.Effect);      // الربح الجاري لكل الفترة
            // Rounding sends tiny residues such as 0.004 to the fully-returned branch, because the
            // result rounds to 0.
            decimal closing = Math.Round(inv.Total - inv.ReturnedAmount, 2);  // المبيعات - المرتجعات

            if (closing <= 0)
            {
                // ملاحظة: نحسب ربح الفاتورة كاملة في آخر تواريخها
                DateTime tail = retsIn.Count > 0 ? retsIn.Max(r => r.ReturnDate) : inv.Date;
                // The full gross lands on the later of the last return date and the invoice date.
                if (tail < inv.Date) tail = inv.Date;
                if (InPeriod(tail)) events.Add(new ProfitEvent(tail, gross));
                continue;
            }

            // Effective Gross موحَّد مع قاعدة الإجمالي
            decimal freshSum = 0m;
            decimal priorEffect = 0m;
            // Every allocation is walked, even ones before the window, so the cumulative sum is
            // correct; a missing payment date falls back to the adjustment date, then the invoice
            // date, and Id orders same-day steps.
            foreach (var step in allocsByInvoice[inv.Id].Select(x => new { x.Id, x.Amount, When = x.PaymentDate ?? x.CreditDate ?? inv.Date })
                                                        .OrderBy(x => x.When).ThenBy(x => x.Id))
            {
                freshSum += step.Amount;
                decimal eff = CreditProfit.ShareOf(freshSum, gross, closing);
                // Only the growth in the cumulative share is recorded: shares of 30 and then 50
                // give events of 30 and 20.
                decimal step_eff = eff - priorEffect; priorEffect = eff;

                if (step_eff != 0 && InPeriod(step.When))
                    events.Add(new ProfitEvent(step.When, step_eff));
            }
        }

        return events;
    }
}
