/*
 * Turns stored settings and caller data into QuestPDF documents for an invoice, a product list, a
 * sales trend and a purchase order. Each builder first awaits its settings reads one after
 * another, starting with the logo path, store name and store details. The invoice builder also
 * reads a footer, and the invoice and purchase order builders also read nine custom A4 values.
 * Only then is Document.Create called, with a lambda that passes the resolved values to a Compose
 * method. Because the lambda captures plain values, composing the document reads no settings and
 * awaits nothing.
 */
using QuestPDF.Infrastructure;
using JalneVik.Application.DTOs;
using JalneVik.Application.Interfaces;
using JalneVik.Core.Entities;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace JalneVik.Desktop.Services;

public partial class A4DocumentService
    : IA4DocumentService
{
    #region INVOICE SECTION

    /// <summary>
    /// Resolves everything an invoice page needs before any layout starts. useContinuous and
    /// includeDetails are not read here; they go unchanged to ComposeSyncInvoice.
    /// </summary>
    public
        async Task<QuestPDF.Infrastructure.IDocument>
        BuildSyncInvoiceAsync(
            JalneVik.Core.Entities.Invoice sale,
            bool useContinuous,
            bool includeDetails
        )
    {
        // The logo path comes from a shared helper, so all four builders resolve the logo the same
        // way.
        var logoPath =
            await ResolveInvoiceLogoPathAsync();

        // The store name is the only header value with a fallback, so the header always gets a
        // name. If the setting returns null, storeName becomes SettingsKeys.StoreNameFallback; any
        // non-null value is kept as it is.
        var storeName =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.StoreName
            ) ?? SettingsKeys.StoreNameFallback;

        // Store details have no fallback and can reach the composer as null.
        var storeDetails =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.StoreDetails
            );

        // Only when no footer is stored does the right side of ?? run, so the default footer key
        // is looked up only then.
        var footer =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.InvoiceFooter
            ) ?? this.localizationService.Get(
                await InvoiceFooter
                    .DefaultKeyAsync(this.settingsService)
            );

        // The nine custom values are read in key order, one await at a time. None has a fallback,
        // so any of them may be null when the document is composed.
        var custom1 =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.A4Custom1
            );

        var custom2 =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.A4Custom2
            );

        var custom3 =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.A4Custom3
            );

        var custom4 =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.A4Custom4
            );

        var custom5 =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.A4Custom5
            );

        var custom6 =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.A4Custom6
            );

        var custom7 =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.A4Custom7
            );

        var custom8 =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.A4Custom8
            );

        var custom9 =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.A4Custom9
            );

        // Document.Create only receives a lambda; the sale and every resolved setting are captured
        // values. Settings changed after this call do not affect the document that is returned.
        return
            QuestPDF
                .Fluent
                .Document
                .Create(container =>
                    ComposeSyncInvoice(
                        container,
                        sale,
                        useContinuous,
                        includeDetails,
                        logoPath,
                        storeName,
                        storeDetails,
                        footer,
                        custom1,
                        custom2,
                        custom3,
                        custom4,
                        custom5,
                        custom6,
                        custom7,
                        custom8,
                        custom9
                    ));
    }

    #endregion INVOICE SECTION

    #region PRODUCT LIST DOCUMENT

    /// <summary>
    /// Needs only the shared header values (logo, store name, store details). It reads no footer
    /// and no custom fields, and the product list is passed through unchanged.
    /// </summary>
    public async Task<QuestPDF.Infrastructure.IDocument>
        BuildProductListDocumentAsync(
            List<JalneVik.Core.Entities.Product> products
        )
    {
        var logoPath =
            await ResolveInvoiceLogoPathAsync();

        var storeName =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.StoreName
            ) ?? SettingsKeys.StoreNameFallback;

        var storeDetails =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.StoreDetails
            );

        // The products list is captured by reference, not copied. Changes made to it before the
        // document is composed will show up in that document.
        return
            QuestPDF
                .Fluent
                .Document
                .Create(container =>
                    ComposeProductList(
                        container,
                        products,
                        logoPath,
                        storeName,
                        storeDetails
                    ));
    }

    #endregion PRODUCT LIST DOCUMENT

    #region SALES TREND DOCUMENT

    /// <summary>
    /// The date range, totalSales and points are supplied by the caller and passed through as
    /// given. This builder does not compute or check them; its only own work is reading the shared
    /// header settings.
    /// </summary>
    public async Task<QuestPDF.Infrastructure.IDocument>
        BuildSalesTrendDocumentAsync(
            DateTime fromDate,
            DateTime toDate,
            decimal totalSales,
            List<JalneVik.Application.DTOs.SalesTrendPointDto> points
        )
    {
        var logoPath =
            await ResolveInvoiceLogoPathAsync();

        var storeName =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.StoreName
            ) ?? SettingsKeys.StoreNameFallback;

        var storeDetails =
            await this.settingsService.GetSettingAsync(
                SettingsKeys.StoreDetails
            );

        // The argument order here must match the ComposeSalesTrend parameters: the range and data
        // first, then the header values.
        return
            QuestPDF
                .Fluent
                .Document
                .Create(container =>
                    ComposeSalesTrend(
                        container,
                        fromDate,
                        toDate,
                        totalSales,
                        points,
                        logoPath,
                        storeName,
                        storeDetails
                    ));
    }

    #endregion SALES TREND DOCUMENT

    #region PURCHASE ORDER DOCUMENT

    /// <summary>
    /// Reads the same header and nine custom values as the invoice builder, but no footer. A
    /// purchase order therefore gets no invoice footer text.
    /// </summary>
    public async Task<QuestPDF.Infrastructure.IDocument>
        BuildPurchaseOrderDocumentAsync(
            PurchaseOrder po
        )
    {
        #region SETTINGS

            var logoPath = 
                await ResolveInvoiceLogoPathAsync();

            var storeName =
                await this.settingsService.GetSettingAsync(
                    SettingsKeys.StoreName
                ) ?? SettingsKeys.StoreNameFallback;

            var storeDetails =
                await this.settingsService.GetSettingAsync(
                    SettingsKeys.StoreDetails
                );

            #region READ FROM SETTINGS

                // These custom reads use the same keys as the invoice builder. One stored value
                // therefore appears on both invoices and purchase orders.
                var custom1 =
                    await this.settingsService.GetSettingAsync(
                        SettingsKeys.A4Custom1
                    );

                var custom2 =
                    await this.settingsService.GetSettingAsync(
                        SettingsKeys.A4Custom2
                    );

                var custom3 =
                    await this.settingsService.GetSettingAsync(
                        SettingsKeys.A4Custom3
                    );

                var custom4 =
                    await this.settingsService.GetSettingAsync(
                        SettingsKeys.A4Custom4
                    );

                var custom5 =
                    await this.settingsService.GetSettingAsync(
                        SettingsKeys.A4Custom5
                    );

                var custom6 =
                    await this.settingsService.GetSettingAsync(
                        SettingsKeys.A4Custom6
                    );

                var custom7 =
                    await this.settingsService.GetSettingAsync(
                        SettingsKeys.A4Custom7
                    );

                var custom8 =
                    await this.settingsService.GetSettingAsync(
                        SettingsKeys.A4Custom8
                    );

                var custom9 =
                    await this.settingsService.GetSettingAsync(
                        SettingsKeys.A4Custom9
                    );

            #endregion READ FROM SETTINGS
        #endregion SETTINGS

        // As in the other builders, every setting is awaited before Create. The
        // ComposePurchaseOrder lambda then runs with the order and these values only.
        return 
            QuestPDF
                .Fluent
                .Document
                .Create(container =>
                    ComposePurchaseOrder(
                        container,
                        po,
                        logoPath,
                        storeName,
                        storeDetails,
                        custom1,
                        custom2,
                        custom3,
                        custom4,
                        custom5,
                        custom6,
                        custom7,
                        custom8,
                        custom9
                    ));
    }

    #endregion PURCHASE ORDER DOCUMENT
}
