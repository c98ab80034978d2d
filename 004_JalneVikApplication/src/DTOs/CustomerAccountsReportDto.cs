namespace JalneVik.Application.DTOs;

/// <summary>تقرير العملاء: صافي ربحك + حسابات العملاء + الأعمار + أعلى المديونين.</summary>
public class CustomerAccountsReportDto
{
    public decimal ProfitMade { get; set; }
    /// <summary>
    /// ProfitOwed is derived from these two: 1,000 made and 650 collected leaves 350 owed.
    /// Collections above profit made give a negative value.
    /// </summary>
    public decimal ProfitCollected { get; set; }
    /// <summary>الربح الذي لا يزال عند عملاء (محسوب: المحقق − المحصّل).</summary>
    public decimal ProfitOwed => ProfitMade - ProfitCollected;

    /// <summary>(2) إجمالي المدخل: السعر الكلي للبيع في الفترة.</summary>
    public decimal Sales { get; set; }
    /// <summary>(2) إجمالي الآجل (لم يُدفع كاملاً وقت إتمامه).</summary>
    public decimal SalesOnAccount { get; set; }
    public int InvoicesOnAccount { get; set; }

    /// <summary>(1) مبلغ الديون المحصّلة في الفترة.</summary>
    public decimal Collections { get; set; }
    public int CollectionsCount { get; set; }

    /// <summary>(4) أموال العملاء المتبقية بالسالب (إجمالي الأرصدة السالبة).</summary>
    public decimal OwedTotal { get; set; }
    public int DebtorsCount { get; set; }

    /// <summary>(5) أموال زائدة عند بعض العملاء (إجمالي الأرصدة الموجبة).</summary>
    public decimal CreditTotal { get; set; }

    /// <summary>(6) الأعمار: 0-30 / 31-60 / 61-90 / فوق 90 يومًا.</summary>
    public List<DebtAgeBucketDto> Ageing { get; set; } = new();

    /// <summary>ترتيب المديونين حسب الأكثر مديونية.</summary>
    public List<TopDebtorDto> TopDebtors { get; set; } = new();
}

public class DebtAgeBucketDto
{
    /// <summary>0-30 / 31-60 / 61-90 / +90</summary>
    public int Bucket { get; set; }
    public decimal Amount { get; set; }
    public int Documents { get; set; }
}

public class TopDebtorDto
{
    public int CustomerId { get; set; }
    public string Name { get; set; } = string.Empty;
    public string? Phone { get; set; }
    public decimal Balance { get; set; }
    public int OpenDocuments { get; set; }
    public DateTime? OldestOpen { get; set; }
    /// <summary>
    /// Plain int beside a nullable OldestOpen; when OldestOpen is null this stays at 0 unless set.
    /// </summary>
    public int OldestDays { get; set; }
}
