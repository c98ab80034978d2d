using QuestPDF.Fluent;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using JalneVik.Core.Models;
using JalneVik.Desktop.Services.Documents;
using JalneVik.Desktop.ViewModels;

namespace JalneVik.Desktop.Services;

/// <summary>
/// Service de génération de documents PDF au format A4.
/// Délègue à des sous-builders spécialisés pour la maintenabilité.
/// </summary>
public partial class A4DocumentService : IA4DocumentService
{
    /// <summary>
    /// Génère un PDF au format A4 pour liste des clients.
    /// </summary>
    /// <param name="customers">Liste des clients à inclure</param>
    /// <param name="outputPath">Chemin de sortie du PDF</param>
    public async Task GenerateCustomersReportPdfAsync(List<Customer> customers, string outputPath)
    {
        // The target is set before the document is built, so any code that reads
        // CurrentPrintTarget while building sees Pdf. Nothing here restores it afterwards, so it
        // stays Pdf once the call returns.
        CurrentPrintTarget.Value = PrintTarget.Pdf;
        var doc = await CreateCustomersListDocumentAsync(customers);
        // GeneratePdf is synchronous, so layout and file writing run on the calling thread after
        // the await. Only the document construction above is asynchronous.
        doc.GeneratePdf(outputPath);
    }

    /// <summary>
    /// Génère un PDF au format A4 pour liste des fournisseurs.
    /// </summary>
    /// <param name="suppliers">Liste des fournisseurs à inclure</param>
    /// <param name="outputPath">Chemin de sortie du PDF</param>
    public async Task GenerateSuppliersReportPdfAsync(List<Supplier> suppliers, string outputPath)
    {
        CurrentPrintTarget.Value = PrintTarget.Pdf;
        var doc = await CreateSuppliersListDocumentAsync(suppliers);
        doc.GeneratePdf(outputPath);
    }

    /// <summary>
    /// Génère un PDF au format A4 pour produits.
    /// </summary>
    /// <param name="products">Liste des produits à inclure</param>
    /// <param name="outputPath">Chemin de sortie du PDF</param>
    public async Task GenerateProductsReportPdfAsync(List<Product> products, string outputPath)
    {
        CurrentPrintTarget.Value = PrintTarget.Pdf;
        var doc = await CreateProductsListDocumentAsync(products);
        doc.GeneratePdf(outputPath);
    }

    /// <summary>
    /// Génère un PDF proposition tarifaire A4.
    /// </summary>
    public async Task GenerateQuotationPdfAsync(Invoice invoice, bool hideBuyPrice, string outputPath)
    {
        CurrentPrintTarget.Value = PrintTarget.Pdf;
        // The PDF quotation is always built without the signature block, whatever the caller
        // wants.
        var doc = await CreateQuotationDocumentAsync(invoice, hideBuyPrice, includeSignatureBlock: false);
        doc.GeneratePdf(outputPath);
    }

    /// <summary>
    /// Génère un PDF A4 de l'historique du compte d'un client.
    /// </summary>
    public async Task GenerateCustomerAccountHistoryPdfAsync(Customer customer, List<DebtHistoryItemDto> items, string outputPath)
    {
        CurrentPrintTarget.Value = PrintTarget.Pdf;
        var doc = await CreateCustomerAccountHistoryPdfAsync(customer, items);
        doc.GeneratePdf(outputPath);
    }

    /// <summary>
    /// Produit un LayoutDocument d'un état de caisse A4 (session de caisse).
    /// </summary>
    public async Task<QuestPDF.Infrastructure.IDocument> CreateCashDrawerReportDocumentAsync(
        CashDrawerSession session, List<CashDrawerTransaction> transactions)
    {
        var enterpriseName = await GetEnterpriseNameAsync();
        // The subtitle falls back to eaa.fkk.uC() when the setting is null. The footer below has
        // no fallback, so the builder may receive null for it.
        var formSubtitle = await _settingsService.GetSettingAsync(eaa.fkk.MX()) ?? eaa.fkk.uC();
        var formFooter = await _settingsService.GetSettingAsync(eaa.fkk.Mx());

        // QuestPDF runs this lambda when the document is generated, not here. The settings are
        // read once, up front. The transaction list is passed by reference, so changes made to it
        // before generation appear in the output.
        return Document.Create(container => A4CashDrawerReportBuilder.AddContent(
            container, session, transactions, enterpriseName, formSubtitle, formFooter));
    }

    /// <summary>
    /// Produit un LayoutDocument du récapitulatif des articles à réapprovisionner.
    /// </summary>
    public async Task<QuestPDF.Infrastructure.IDocument> CreateReplenishmentDocumentAsync(
        List<ShortcutAction> items, List<ShortcutAction> otherItems)
    {
        var enterpriseName = await GetEnterpriseNameAsync();
        var formSubtitle = await _settingsService.GetSettingAsync(eaa.fkk.MX()) ?? eaa.fkk.uC();
        var formFooter = await _settingsService.GetSettingAsync(eaa.fkk.Mx());

        return Document.Create(container => A4ReplenishmentBuilder.AddContent(
            container, items, otherItems, enterpriseName, formSubtitle, formFooter));
    }

    /// <summary>
    /// Produit un LayoutDocument du rapport des produits vendus/revendus.
    /// </summary>
    public async Task<QuestPDF.Infrastructure.IDocument> CreateSoldProductsReportDocumentAsync(
        DateTime startDate, DateTime endDate, List<SoldProductDto> items)
    {
        var enterpriseName = await GetEnterpriseNameAsync();
        var formSubtitle = await _settingsService.GetSettingAsync(eaa.fkk.MX()) ?? eaa.fkk.uC();
        var formFooter = await _settingsService.GetSettingAsync(eaa.fkk.Mx());
        // The enterprise name is passed as an argument into the text from _navViewModel.Get.
        var resellersText = _navViewModel.Get(eaa.fkk.bCP(), enterpriseName);

        return Document.Create(container => A4SoldProductsBuilder.AddContent(
            container, items, startDate, endDate, resellersText, enterpriseName, formSubtitle, formFooter));
    }

    /// <summary>
    /// Produit un LayoutDocument du rapport d'historique du compte d'un fournisseur.
    /// </summary>
    public async Task<QuestPDF.Infrastructure.IDocument> CreateSupplierAccountHistoryPdfAsync(
        Supplier supplier, List<DebtHistoryItemDto> items)
    {
        var enterpriseName = await GetEnterpriseNameAsync();
        var formSubtitle = await _settingsService.GetSettingAsync(eaa.fkk.MX()) ?? eaa.fkk.uC();
        var formFooter = await _settingsService.GetSettingAsync(eaa.fkk.Mx());

        return Document.Create(container => A4SupplierAccountHistoryBuilder.AddContent(
            container, supplier, items, enterpriseName, formSubtitle, formFooter));
    }

    /// <summary>
    /// Produit un LayoutDocument du bilan financier.
    /// </summary>
    public async Task<QuestPDF.Infrastructure.IDocument> CreateFinancialSummaryDocumentAsync(
        decimal revenue, decimal costOfSales, bool includeDetails, decimal grossProfit,
        decimal salaries, decimal rent, decimal utilities, decimal otherExpenses,
        decimal customerCredits, decimal supplierCredits)
    {
        var enterpriseName = await GetEnterpriseNameAsync();
        var formSubtitle = await _settingsService.GetSettingAsync(eaa.fkk.MX()) ?? eaa.fkk.uC();
        var formFooter = await _settingsService.GetSettingAsync(eaa.fkk.Mx());
        // Totals are computed here rather than by the builder. For example, salaries 1000, rent
        // 500, utilities 200 and other 300 give 2000. grossProfit is taken as given and is not
        // recomputed from revenue and costOfSales.
        var totalExpenses = salaries + rent + utilities + otherExpenses;
        // Customer credits 300 and supplier credits 150 give 450.
        var totalCredits = customerCredits + supplierCredits;

        return Document.Create(container => A4FinancialSummaryBuilder.AddContent(
            container, revenue, costOfSales, includeDetails, grossProfit,
            salaries, rent, utilities, otherExpenses, totalExpenses,
            customerCredits, supplierCredits, totalCredits,
            enterpriseName, formSubtitle, formFooter));
    }
}
