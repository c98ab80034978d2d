/*
 * Keeps each supplier's payable account consistent. Completed purchase orders (less cash-paid
 * expenses) and positive debt adjustments become dues, while non-voided payments and negative
 * adjustments become credits. Attribution matches credits to dues, oldest first. SettleAsync loads
 * one supplier's documents and saved allocations and passes them to Attribution.Settle. Settle
 * trims the allocations, applies order-linked payments, then fills the remaining dues in date
 * order, and writes PaidAmount and TotalDebt onto the loaded entities without saving. BridgeAsync
 * rebuilds every supplier from scratch and checks that each balance is unchanged, and ChooseAsync
 * records a manual allocation of one payment and saves it.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Storage;
using JalneVik.Core.Entities;
using JalneVik.Core.Enums;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Infrastructure.Ledger;

/// <summary>
/// حساب المورد (الدائن) كنسخة مرآة من حساب العميل — تخصيص الدفعات والأرصدة الدائنة
/// على أوامر الشراء والقيود المدينة الأقدم فالأقدم، والقيود الافتتاحية، وترحيل الأرصدة المخزنة.
/// </summary>
public static class SupplierLedger
{
    /// <summary>مفتاح نوع الطرف للمورد في الجداول المشتركة.</summary>
    public const string PartyType = "Supplier";

    /// <summary>أوامر الشراء المكتملة لمورد واحد — مصدر المستحق الآجل.</summary>
    public static IQueryable<PurchaseOrder> OnAccount(IQueryable<PurchaseOrder> orders, int supplierId)
        => orders.Where(o => o.SupplierId == supplierId
            && o.Status == PurchaseOrderStatus.Completed);

    /// <summary>
    /// مجموع المصاريف المدفوعة نقدًا لكل أمر شراء — لا تدخل في مستحق المورد.
    /// </summary>
    public static async Task<Dictionary<int, decimal>> CashExpensesAsync(
        JalneVikDbContext context, IQueryable<PurchaseOrder> orders)
    {
        // orderIds stays an IQueryable, so the Contains below is composed into the same database
        // query as a subquery instead of loading the ids first.
        var orderIds = orders.Select(o => o.Id);
        var expenses = await context.PurchaseOrderExpenses.AsNoTracking()
            .Where(e => e.IsCashPayment && orderIds.Contains(e.PurchaseOrderId))
            .Select(e => new { e.PurchaseOrderId, e.Amount })
            .ToListAsync();
        // Grouping runs in memory after the fetch. Orders with no cash expense are absent from the
        // dictionary, so callers read it with GetValueOrDefault and get 0.
        return expenses.GroupBy(e => e.PurchaseOrderId)
            .ToDictionary(g => g.Key, g => g.Sum(e => e.Amount));
    }

    /// <summary>نتيجة إعادة التخصيص: الرصيد، والمستحق المتبقي، والدائن الحر، وعدد المستندات المسددة.</summary>
    public sealed record Result(decimal Balance, decimal Owed, decimal Credit, int Settled);

    /// <summary>
    /// إعادة تخصيص دفعات المورد وأرصدته الدائنة على مستحقاته الأقدم فالأقدم،
    /// مع تحديث المدفوع لكل أمر وقيد ورصيد المورد.
    /// </summary>
    public static async Task<Result> SettleAsync(JalneVikDbContext context, int supplierId)
    {
        // The supplier is loaded with tracking, so the TotalDebt written by Settle is persisted by
        // whatever SaveChanges the caller runs. An unknown id yields an all-zero result.
        var supplier = await context.Suppliers.FirstOrDefaultAsync(s => s.Id == supplierId);
        if (supplier == null)
            return new Result(0, 0, 0, 0);

        // Orders are tracked so that Settle's PaidAmount changes persist. The OnAccount query is
        // built again for the next call because CashExpensesAsync needs a query rather than a
        // list.
        var orders = await OnAccount(context.PurchaseOrders, supplierId).ToListAsync();
        var cashExpenses = await CashExpensesAsync(context, OnAccount(context.PurchaseOrders, supplierId));
        var adjustments = await context.SupplierDebtAdjustments
            .Where(a => a.SupplierId == supplierId).ToListAsync();
        var payments = await context.SupplierPayments
            .Where(p => p.SupplierId == supplierId).ToListAsync();
        // Existing allocations are loaded tracked so that Trim and Drop can shrink or delete them.
        var allocations = await context.SupplierPaymentAllocations
            .Where(a => a.SupplierId == supplierId).ToListAsync();
        return new Attribution(orders, cashExpenses, adjustments, payments, allocations)
            .Settle(context, supplier);
    }

    /// <summary>
    /// هل تذكر الملاحظات رقم الأمر ككلمة مستقلة (غير ملاصق لحرف أو رقم).
    /// </summary>
    public static bool NotesNameOrder(string notes, string number)
    {
        // Null or empty input returns false. The empty-number check also keeps IndexOf from
        // matching an empty string at every position.
        if (string.IsNullOrEmpty(notes) || string.IsNullOrEmpty(number))
            return false;

        // Every occurrence is tried, restarting one character after the last hit. For example,
        // with notes "ref 123, 12" and number "12", the hit at 4 is followed by '3' and is
        // rejected, while the hit at 9 has a space before it and the string end after it, so the
        // method returns true.
        for (int at = notes.IndexOf(number, StringComparison.Ordinal); at >= 0;
             at = notes.IndexOf(number, at + 1, StringComparison.Ordinal))
        {
            int end = at + number.Length;
            bool startsClean = at == 0 || !char.IsLetterOrDigit(notes[at - 1]);
            bool endsClean = end >= notes.Length || !char.IsLetterOrDigit(notes[end]);
            if (startsClean && endsClean)
                return true;
        }
        return false;
    }

    /// <summary>
    /// One amount owed to the supplier, built from either an order or a positive adjustment. Paid
    /// accumulates allocated credit, and Left is the rounded remainder that the matching loop
    /// drives to zero.
    /// </summary>
    private sealed class DueItem
    {
        public DueItem(PurchaseOrder? order, SupplierDebtAdjustment? adjustment,
            DateTime date, decimal due, decimal cashExpenses)
        { Order = order; Adjustment = adjustment; Date = date; Due = due; CashExpenses = cashExpenses; }
        public PurchaseOrder? Order { get; }
        public SupplierDebtAdjustment? Adjustment { get; }
        public DateTime Date { get; }
        public decimal Due { get; }
        public decimal CashExpenses { get; }
        public decimal Paid { get; set; }
        public decimal Left => SupplierLedger.R(Due - Paid);
    }

    /// <summary>
    /// One amount available to pay dues, built from a payment or from a negative adjustment turned
    /// positive. Used accumulates allocations, and Free is what is left to spend.
    /// </summary>
    private sealed class CreditItem
    {
        public CreditItem(SupplierPayment? payment, SupplierDebtAdjustment? credit,
            DateTime date, decimal amount)
        { Payment = payment; Credit = credit; Date = date; Amount = amount; }
        public SupplierPayment? Payment { get; }
        public SupplierDebtAdjustment? Credit { get; }
        public DateTime Date { get; }
        public decimal Amount { get; }
        public decimal Used { get; set; }
        public decimal Free => SupplierLedger.R(Amount - Used);
    }

    /// <summary>
    /// Rounds to two decimals with midpoints away from zero: 2.345 becomes 2.35 and -2.345 becomes
    /// -2.35.
    /// </summary>
    private static decimal R(decimal v) => decimal.Round(v, 2, MidpointRounding.AwayFromZero);

    /// <summary>
    /// تخصيص المستحقات والأرصدة الدائنة لمورد واحد: التخصيصات القائمة تُقصّ إلى سقف
    /// الدفعة والمستحق، ثم الدفعات المربوطة بأمر، ثم الباقي على الأقدم فالأقدم.
    /// </summary>
    internal sealed class Attribution
    {
        /// <summary>
        /// Dues are sorted by date, with orders before adjustments on the same date, then by id.
        /// The oldest-first loop in Settle depends on this order.
        /// </summary>
        private readonly List<DueItem> _dues;
        private readonly List<CreditItem> _credits;
        /// <summary>
        /// This is the working set of allocations: Drop removes entries, and Apply adds them.
        /// </summary>
        private readonly List<SupplierPaymentAllocation> _allocations;

        public Attribution(IEnumerable<PurchaseOrder> orders, IReadOnlyDictionary<int, decimal> cashExpenses,
            IEnumerable<SupplierDebtAdjustment> adjustments, IEnumerable<SupplierPayment> payments,
            IEnumerable<SupplierPaymentAllocation> allocations)
        {
            var adjustmentList = adjustments.ToList();
            // Only completed orders count. Due is Total less cash expenses, floored at zero. For
            // example, Total 1000 with 150 paid in cash gives Due 850 and CashExpenses 150, while
            // 1200 in cash gives Due 0.
            _dues = orders.Where(o => o.Status == PurchaseOrderStatus.Completed)
                .Select(o =>
                {
                    var cash = R(cashExpenses.GetValueOrDefault(o.Id));
                    return new DueItem(o, null, o.ReceivedDate ?? o.OrderDate,
                        R(Math.Max(0m, o.Total - cash)), cash);
                })
                .Concat(adjustmentList.Where(a => !a.IsVoided && a.Amount > 0)
                    .Select(a => new DueItem(null, a, a.Date, R(a.Amount), 0m)))
                .OrderBy(d => d.Date)
                .ThenBy(d => d.Order == null ? 1 : 0)
                .ThenBy(d => d.Order?.Id ?? d.Adjustment!.Id)
                .ToList();
            // Positive non-voided payments and negative non-voided adjustments become credits. An
            // adjustment of -200 becomes a credit of 200, and zero or voided rows are skipped.
            _credits = payments.Where(p => !p.IsVoided && p.Amount > 0)
                .Select(p => new CreditItem(p, null, p.PaymentDate, R(p.Amount)))
                .Concat(adjustmentList.Where(a => !a.IsVoided && a.Amount < 0)
                    .Select(a => new CreditItem(null, a, a.Date, R(-a.Amount))))
                .OrderBy(c => c.Date)
                .ThenBy(c => c.Payment == null ? 1 : 0)
                .ThenBy(c => c.Payment?.Id ?? c.Credit!.Id)
                .ToList();
            _allocations = allocations.ToList();
        }

        public Result Settle(JalneVikDbContext context, Supplier supplier)
        {
            // These are id lookups used to resolve what each saved allocation points to.
            var dueByOrder = _dues.Where(d => d.Order != null).ToDictionary(d => d.Order!.Id);
            var dueByAdjustment = _dues.Where(d => d.Adjustment != null).ToDictionary(d => d.Adjustment!.Id);
            var creditByPayment = _credits.Where(c => c.Payment != null).ToDictionary(c => c.Payment!.Id);
            var creditByAdjustment = _credits.Where(c => c.Credit != null).ToDictionary(c => c.Credit!.Id);
            // Reference equality keys each allocation object by identity, regardless of any Equals
            // defined on the entity.
            var dueOf = new Dictionary<SupplierPaymentAllocation, DueItem>(ReferenceEqualityComparer.Instance);
            var creditOf = new Dictionary<SupplierPaymentAllocation, CreditItem>(ReferenceEqualityComparer.Instance);

            // التخصيصات التي فقدت طرفها أو لا قيمة لها تُحذف.
            foreach (var allocation in _allocations.ToList())
            {
                // An allocation's order id takes precedence over its debt adjustment id. On the
                // credit side, the payment id takes precedence over the credit adjustment id.
                DueItem? due = null;
                CreditItem? credit = null;
                if (allocation.PurchaseOrderId is int orderId)
                    dueByOrder.TryGetValue(orderId, out due);
                else if (allocation.DebtAdjustmentId is int debtId)
                    dueByAdjustment.TryGetValue(debtId, out due);
                if (allocation.SupplierPaymentId is int paymentId)
                    creditByPayment.TryGetValue(paymentId, out credit);
                else if (allocation.CreditAdjustmentId is int creditId)
                    creditByAdjustment.TryGetValue(creditId, out credit);

                // The allocation is dropped when a side no longer resolves, for example a voided
                // payment or an order that is no longer completed, or when its amount is not
                // positive. Iterating a copy lets Drop mutate _allocations.
                if (due == null || credit == null || allocation.Amount <= 0)
                {
                    Drop(context, allocation);
                }
                else
                {
                    dueOf[allocation] = due;
                    creditOf[allocation] = credit;
                }
            }

            // لا يتجاوز مجموع تخصيصات الدفعة مبلغها ولا مجموع تخصيصات المستحق قيمته.
            foreach (var group in _allocations.GroupBy(a => creditOf[a]).ToList())
                Trim(context, group, group.Key.Amount);
            // Trimming by credit runs first, then trimming by due runs on what survives. Each
            // group list is copied because Trim can remove members. For example, a 500 payment
            // carrying 300 and 300 loses 100 from its newest automatic allocation.
            foreach (var group in _allocations.GroupBy(a => dueOf[a]).ToList())
                Trim(context, group, group.Key.Due);

            // After trimming, the surviving amounts fit within both caps and seed Paid and Used
            // before any new matching.
            foreach (var allocation in _allocations)
            {
                dueOf[allocation].Paid += allocation.Amount;
                creditOf[allocation].Used += allocation.Amount;
            }

            // Non-chosen allocations are keyed by their (credit, due) pair, so Apply can extend an
            // existing automatic row instead of adding a second one. When several rows share a
            // pair, the first is kept as the target.
            var automatic = _allocations.Where(a => !a.IsChosen)
                .GroupBy(a => (creditOf[a], dueOf[a]))
                .ToDictionary(g => g.Key, g => g.First());

            // الدفعات المربوطة بأمر شراء تُخصَّص عليه أولًا.
            foreach (var credit in _credits.Where(c => c.Payment?.PurchaseOrderId.HasValue == true))
            {
                // A payment linked to an order is applied to that order before anything else, but
                // only if the order is among this supplier's dues.
                if (dueByOrder.TryGetValue(credit.Payment!.PurchaseOrderId!.Value, out var due))
                    Apply(context, supplier.Id, credit, due, automatic);
            }

            // index is shared across all credits. Dues before it have Left of zero and are never
            // revisited. For example, credits 300 and 500 against dues 400 and 200: 300 goes to
            // the first due, then 100 and 200 come from the second credit, leaving 200 free.
            int index = 0;
            foreach (var credit in _credits)
            {
                // Each Apply empties either the credit or the current due, so the loop always
                // advances.
                while (credit.Free > 0)
                {
                    while (index < _dues.Count && _dues[index].Left <= 0)
                        index++;
                    if (index >= _dues.Count)
                        break;
                    Apply(context, supplier.Id, credit, _dues[index], automatic);
                }
                // Once every due is paid, the remaining credits stay free and count against the
                // balance.
                if (index >= _dues.Count)
                    break;
            }

            int settled = 0;
            foreach (var due in _dues)
            {
                decimal paid = R(due.Paid);
                var order = due.Order;
                if (order != null)
                {
                    // wasPaid is read before PaidAmount is overwritten, so settled counts only
                    // orders that became fully paid in this run.
                    bool wasPaid = order.PaidAmount >= order.Total;
                    // PaidAmount includes cash expenses. For example, Total 1000 with 150 in cash
                    // and 850 allocated gives 1000 and Left 0, which counts as settled if the
                    // stored value was 600.
                    decimal paidAmount = R(due.CashExpenses + paid);
                    if (order.PaidAmount != paidAmount)
                        order.PaidAmount = paidAmount;
                    if (due.Left <= 0 && !wasPaid)
                        settled++;
                }
                else if (due.Adjustment!.PaidAmount != paid)
                {
                    due.Adjustment.PaidAmount = paid;
                }
            }
            // For a credit adjustment, PaidAmount records how much of the credit has been
            // consumed.
            foreach (var credit in _credits.Where(c => c.Credit != null))
            {
                if (credit.Credit!.PaidAmount != R(credit.Used))
                    credit.Credit.PaidAmount = R(credit.Used);
            }

            // Balance is owed minus free credit. A positive balance means money is owed to the
            // supplier, and a negative one means the supplier holds credit: owed 0 with free 200
            // gives -200.
            decimal owed = R(_dues.Sum(d => d.Left));
            decimal free = R(_credits.Sum(c => c.Free));
            decimal balance = R(owed - free);
            if (supplier.TotalDebt != balance)
                supplier.TotalDebt = balance;
            return new Result(balance, owed, free, settled);
        }

        private void Apply(JalneVikDbContext context, int supplierId, CreditItem credit, DueItem due,
            Dictionary<(CreditItem, DueItem), SupplierPaymentAllocation> automatic)
        {
            // The amount taken is the smaller of the credit's free amount and the due's remainder.
            // If that is zero, nothing is recorded.
            decimal amount = R(Math.Min(credit.Free, due.Left));
            if (amount <= 0)
                return;

            if (automatic.TryGetValue((credit, due), out var existing))
            {
                existing.Amount = R(existing.Amount + amount);
            }
            else
            {
                // A new automatic allocation is added to the context, to the working list and to
                // the pair map, so later calls for the same pair grow this row.
                var allocation = new SupplierPaymentAllocation
                {
                    SupplierId = supplierId,
                    SupplierPaymentId = credit.Payment?.Id,
                    CreditAdjustmentId = credit.Credit?.Id,
                    PurchaseOrderId = due.Order?.Id,
                    DebtAdjustmentId = due.Adjustment?.Id,
                    Amount = amount
                };
                _allocations.Add(allocation);
                automatic[(credit, due)] = allocation;
                context.SupplierPaymentAllocations.Add(allocation);
            }
            // Both sides are updated so that Free and Left reflect the move for the rest of
            // Settle.
            credit.Used += amount;
            due.Paid += amount;
        }

        /// <summary>يقصّ الزائد عن السقف: التلقائي قبل المختار، والأحدث أولًا.</summary>
        private void Trim(JalneVikDbContext context, IEnumerable<SupplierPaymentAllocation> allocations, decimal cap)
        {
            var list = allocations.ToList();
            // For example, cap 500 with a chosen 300, an automatic 150 (newest) and an automatic
            // 200 gives an excess of 150. The newest automatic row is cut to zero and dropped, and
            // the rest stay untouched.
            decimal excess = R(list.Sum(a => a.Amount) - cap);
            foreach (var allocation in list.OrderBy(a => a.IsChosen)
                .ThenByDescending(a => a.CreatedAt).ThenByDescending(a => a.Id))
            {
                if (excess <= 0)
                    return;
                decimal cut = Math.Min(excess, allocation.Amount);
                allocation.Amount = R(allocation.Amount - cut);
                excess = R(excess - cut);
                if (allocation.Amount <= 0)
                    Drop(context, allocation);
            }
        }

        /// <summary>
        /// An allocation added during this run is detached so it is never inserted. A saved
        /// allocation is marked for deletion instead.
        /// </summary>
        private void Drop(JalneVikDbContext context, SupplierPaymentAllocation allocation)
        {
            _allocations.Remove(allocation);
            if (context.Entry(allocation).State == EntityState.Added)
            {
                context.Entry(allocation).State = EntityState.Detached;
                return;
            }
            context.SupplierPaymentAllocations.Remove(allocation);
        }
    }

    /// <summary>
    /// ترحيل حسابات الموردين: حذف التخصيصات والقيود الافتتاحية السابقة، ربط الدفعات
    /// بالأوامر المذكورة أرقامها في الملاحظات، تسجيل فرق الافتتاحية بين الرصيد المخزن
    /// ورصيد المستندات، ثم إعادة التخصيص والتحقق من بقاء الرصيد كما هو.
    /// </summary>
    internal static async Task<(int Suppliers, int NameOrders, int FifoOpenings)> BridgeAsync(
        JalneVikDbContext context)
    {
        // These deletes run immediately in the database, outside the change tracker. They remove
        // every allocation, including chosen ones, plus earlier opening adjustments and supplier
        // bridge entries, so each run starts fresh.
        await context.SupplierPaymentAllocations.ExecuteDeleteAsync();
        await context.SupplierDebtAdjustments
            .Where(a => a.Kind == LedgerOpeningKind.ForgivenCredit)
            .ExecuteDeleteAsync();
        await context.LedgerBridgeEntries
            .Where(e => e.PartyType == PartyType)
            .ExecuteDeleteAsync();

        // Suppliers, orders, adjustments and payments are loaded without tracking. Changes made to
        // them in memory reach the database only through the bulk calls below.
        var suppliers = await context.Suppliers.AsNoTracking().ToListAsync();
        if (suppliers.Count == 0)
            return (0, 0, 0);

        // Stored debt is captured before Settle overwrites TotalDebt on these instances.
        var storedDebt = suppliers.ToDictionary(s => s.Id, s => s.TotalDebt);
        var completed = context.PurchaseOrders.Where(o => o.Status == PurchaseOrderStatus.Completed);
        var orders = await completed.AsNoTracking().ToListAsync();
        var cashExpenses = await CashExpensesAsync(context, completed);
        var adjustmentsAll = await context.SupplierDebtAdjustments.AsNoTracking().ToListAsync();
        var ordersOf = orders.ToLookup(o => o.SupplierId);
        var adjustmentsOf = adjustmentsAll.ToLookup(a => a.SupplierId);
        var paymentsAll = await context.SupplierPayments.AsNoTracking().ToListAsync();
        var paymentsOf = paymentsAll.ToLookup(p => p.SupplierId);

        // الدفعات غير المربوطة التي تذكر ملاحظاتها رقم أمر تُربط به — الأرقام الأطول أولًا.
        var numbered = orders.Where(o => !string.IsNullOrEmpty(o.OrderNumber))
            .GroupBy(o => o.SupplierId)
            .ToDictionary(g => g.Key, g => g.OrderByDescending(o => o.OrderNumber.Length)
                .ThenBy(o => o.Id).ToList());
        // Longer order numbers are tried first, so notes naming "PO-12" link to that order rather
        // than to one numbered "12". Only payments with no order and with notes are considered,
        // and the first match wins.
        var named = new List<SupplierPayment>();
        foreach (var payment in paymentsAll.Where(p => !p.PurchaseOrderId.HasValue && !string.IsNullOrEmpty(p.Notes)))
        {
            if (numbered.TryGetValue(payment.SupplierId, out var supplierOrders))
            {
                var hit = supplierOrders.FirstOrDefault(o => NotesNameOrder(payment.Notes!, o.OrderNumber));
                if (hit != null)
                {
                    payment.PurchaseOrderId = hit.Id;
                    named.Add(payment);
                }
            }
        }

        // These snapshots let the bulk step write only orders and adjustments whose PaidAmount
        // changed.
        var paidBefore = orders.ToDictionary(o => o.Id, o => o.PaidAmount);
        var adjustmentPaidBefore = adjustmentsAll.ToDictionary(a => a.Id, a => a.PaidAmount);

        // The opening difference is attributed to an admin user if one exists, otherwise to the
        // lowest user id. The result is null when there are no users.
        var managerId = await context.Users.OrderByDescending(u => u.IsAdmin).ThenBy(u => u.Id)
            .Select(u => (int?)u.Id).FirstOrDefaultAsync();

        int bridged = 0;
        int opened = 0;
        var escape = new List<string>();
        var prepared = new Dictionary<int, List<SupplierDebtAdjustment>>();
        var figures = new Dictionary<int, (decimal Documents, decimal Difference)>();
        foreach (var s in suppliers)
        {
            var stored = storedDebt[s.Id];
            var adjustments = adjustmentsOf[s.Id].ToList();
            // The document balance is completed orders less cash expenses (floored at zero), plus
            // signed non-voided adjustments, minus positive non-voided payments. For example, 850
            // - 100 - 500 gives 250. With a stored value of 300, the delta is 50, recorded as a
            // due, while a stored 200 gives -50, recorded as a credit.
            var balance = Math.Round(
                ordersOf[s.Id].Sum(o => Math.Max(0m, o.Total - cashExpenses.GetValueOrDefault(o.Id)))
                + adjustments.Where(a => !a.IsVoided).Sum(a => a.Amount)
                - paymentsOf[s.Id].Where(p => !p.IsVoided && p.Amount > 0).Sum(p => p.Amount), 2);
            var delta = Math.Round(stored - balance, 2);
            if (delta != 0)
            {
                if (!managerId.HasValue)
                    throw new LedgerBridge.BridgeException($"تعذر تسجيل فرق الافتتاحية للمورد {s.Id}: لا يوجد حساب مدير في النظام");
                var opening = new SupplierDebtAdjustment
                {
                    SupplierId = s.Id,
                    Amount = delta,
                    Kind = LedgerOpeningKind.ForgivenCredit,
                    Reason = "فرق الافتتاحية بحسبة حساب الموردون",
                    UserId = managerId.Value,
                    Date = LedgerBridge.EarliestHistory(s.CreatedAt, ordersOf[s.Id].Select(o => o.ReceivedDate ?? o.OrderDate),
                        adjustments.Select(a => a.Date))
                };
                context.SupplierDebtAdjustments.Add(opening);
                // The opening is added to the supplier's list so Attribution treats it like any
                // other adjustment.
                adjustments.Add(opening);
                opened++;
            }
            prepared[s.Id] = adjustments;
            figures[s.Id] = (balance, delta);
        }

        // Saving gives the new openings database ids. They are the only tracked adjustments, so
        // their PaidAmount baseline is recorded here.
        await context.SaveChangesAsync();
        foreach (var adjustment in context.ChangeTracker.Entries<SupplierDebtAdjustment>().Select(e => e.Entity))
            adjustmentPaidBefore[adjustment.Id] = adjustment.PaidAmount;

        var entries = new List<LedgerBridgeEntry>();
        // Automatic change detection is switched off while Settle adds many allocations, and the
        // original setting is restored in finally.
        var autoDetect = context.ChangeTracker.AutoDetectChangesEnabled;
        context.ChangeTracker.AutoDetectChangesEnabled = false;
        try
        {
            foreach (var s in suppliers)
            {
                var stored = storedDebt[s.Id];
                // No existing allocations are passed in because all of them were deleted. Settle
                // overwrites s.TotalDebt with the recomputed balance, which is then compared with
                // the stored value.
                var settled = new Attribution(ordersOf[s.Id], cashExpenses, prepared[s.Id],
                        paymentsOf[s.Id], Array.Empty<SupplierPaymentAllocation>()).Settle(context, s)
                    .Settled;
                if (Math.Round(s.TotalDebt, 2) != Math.Round(stored, 2))
                    escape.Add($"المورد {s.Id}: الرصيد ما قبل الحسبة المحسوب {stored} "
                        + $"لا يطابق الرصيد المخزن {s.TotalDebt}");
                bridged += settled;
                var (documents, difference) = figures[s.Id];
                entries.Add(new LedgerBridgeEntry
                {
                    PartyType = PartyType,
                    PartyId = s.Id,
                    PartyName = s.Name,
                    BalanceBefore = stored,
                    DocumentsBalance = documents,
                    OpeningDifference = difference,
                    DocumentsSettled = settled
                });
            }
            // Any mismatch aborts the bridge, and the message includes at most ten suppliers.
            if (escape.Count > 0)
                throw new LedgerBridge.BridgeException("تحقق فك التخصيص: " + string.Join("؛ ", escape.Take(10)));

            var connection = context.Database.GetDbConnection();
            var committed = context.Database.CurrentTransaction?.GetDbTransaction();
            // The new allocations, the order links found in notes, and the changed PaidAmount
            // values are handed to LedgerBridge.BulkInsertAsync with matching column names, on the
            // context's connection and current transaction.
            await LedgerBridge.BulkInsertAsync(connection, committed, "SupplierPaymentAllocations",
                context.ChangeTracker.Entries<SupplierPaymentAllocation>()
                    .Where(e => e.State == EntityState.Added).Select(e => e.Entity).ToList(),
                p => [p.SupplierId, p.SupplierPaymentId, p.CreditAdjustmentId,
                    p.PurchaseOrderId, p.DebtAdjustmentId, p.Amount, p.IsChosen, p.CreatedAt],
                ["SupplierId", "SupplierPaymentId", "CreditAdjustmentId", "PurchaseOrderId",
                    "DebtAdjustmentId", "Amount", "IsChosen", "CreatedAt"]);
            await LedgerBridge.BulkInsertAsync(connection, committed, "SupplierPayments", named,
                p => [p.PurchaseOrderId, p.Id],
                ["PurchaseOrderId", "Id"]);
            await LedgerBridge.BulkInsertAsync(connection, committed, "PurchaseOrders",
                orders.Where(o => paidBefore[o.Id] != o.PaidAmount).ToList(),
                o => [o.PaidAmount, o.Id],
                ["PaidAmount", "Id"]);
            await LedgerBridge.BulkInsertAsync(connection, committed, "SupplierDebtAdjustments",
                prepared.Values.SelectMany(x => x).Where(a => adjustmentPaidBefore[a.Id] != a.PaidAmount).ToList(),
                a => [a.PaidAmount, a.Id],
                ["PaidAmount", "Id"]);
        }
        finally
        {
            context.ChangeTracker.AutoDetectChangesEnabled = autoDetect;
            // Clearing the tracker discards the added allocations, so the SaveChanges below writes
            // only the bridge entries.
            context.ChangeTracker.Clear();
        }

        context.LedgerBridgeEntries.AddRange(entries);
        await context.SaveChangesAsync();
        // Returns the supplier count, the number of orders newly settled, and the number of
        // openings created.
        return (suppliers.Count, bridged, opened);
    }

    /// <summary>
    /// تخصيص دفعة المورد على أوامر شراء مختارة يدويًا، الأقدم أولًا، حتى نفاد مبلغ الدفعة.
    /// </summary>
    public static async Task ChooseAsync(JalneVikDbContext context, SupplierPayment payment, IReadOnlyCollection<int> orderIds)
    {
        // An empty selection records nothing.
        if (orderIds.Count == 0)
            return;

        decimal left = payment.Amount;
        // Only this supplier's completed orders that appear in the selection are used, sorted
        // oldest first in memory.
        var orders = (await OnAccount(context.PurchaseOrders, payment.SupplierId)
                .Where(o => orderIds.Contains(o.Id))
                .ToListAsync())
            .OrderBy(o => o.ReceivedDate ?? o.OrderDate).ThenBy(o => o.Id)
            .ToList();
        foreach (var order in orders)
        {
            if (left <= 0) break;
            // For example, a payment of 700 against selected orders owing 400 and 500 produces
            // chosen allocations of 400 and 300. TotalDebt is not changed here.
            decimal stillOwed = R(order.Total - order.PaidAmount);
            if (stillOwed <= 0) continue;
            decimal take = Math.Min(stillOwed, left);
            context.SupplierPaymentAllocations.Add(new SupplierPaymentAllocation
            {
                SupplierId = payment.SupplierId, SupplierPaymentId = payment.Id,
                PurchaseOrderId = order.Id, Amount = take, IsChosen = true
            });
            order.PaidAmount += take;
            left -= take;
        }

        await context.SaveChangesAsync();
    }
}
