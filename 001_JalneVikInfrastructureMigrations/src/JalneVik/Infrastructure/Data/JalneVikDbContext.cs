/*
 * Maps the point-of-sale domain (catalog, sales, debts, purchasing, cash drawer, expenses and
 * service orders) onto an Entity Framework Core model, exposing one set per entity type. The model
 * is built in OnModelCreating, which configures service items, asset types, order statuses and
 * workers inline. It then sets a composite key and soft-delete filters, and hands the rest to
 * ConfigureServiceParts and ConfigureVariantsAndHistory. Because ServiceItem is reached through
 * two sets, its table name is fixed explicitly.
 */
using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;

namespace JalneVik.Infrastructure.Data;

public partial class JalneVikDbContext : DbContext
{
    /// <summary>
    /// Each set is a read-only expression-bodied property over Set&lt;T&gt;(), so nothing is
    /// assigned in the constructor and a set cannot be replaced from outside.
    /// </summary>
    public DbSet<Product> Products => Set<Product>();
    public DbSet<ProductUnit> ProductUnits => Set<ProductUnit>();
    public DbSet<ProductBarcode> ProductBarcodes => Set<ProductBarcode>();
    public DbSet<ProductColor> ProductColors => Set<ProductColor>();
    public DbSet<ProductSize> ProductSizes => Set<ProductSize>();
    public DbSet<SizeGroup> SizeGroups => Set<SizeGroup>();
    public DbSet<CategorySizeGroup> CategorySizeGroups => Set<CategorySizeGroup>();
    public DbSet<Brand> Brands => Set<Brand>();
    public DbSet<Promotion> Promotions => Set<Promotion>();
    public DbSet<OpenedProductItem> OpenedProductItems => Set<OpenedProductItem>();
    public DbSet<StockMovement> StockMovements => Set<StockMovement>();
    public DbSet<QuickButton> QuickButtons => Set<QuickButton>();
    public DbSet<ItemNote> ItemNotes => Set<ItemNote>();
    public DbSet<ItemNoteSection> ItemNoteSections => Set<ItemNoteSection>();
    public DbSet<Station> Stations => Set<Station>();
    public DbSet<StationItem> StationItems => Set<StationItem>();
    public DbSet<Floor> Floors => Set<Floor>();
    public DbSet<DiningTable> DiningTables => Set<DiningTable>();
    public DbSet<ChargeType> ChargeTypes => Set<ChargeType>();
    public DbSet<User> Users => Set<User>();
    public DbSet<Invoice> Invoices => Set<Invoice>();
    public DbSet<InvoiceItem> InvoiceItems => Set<InvoiceItem>();
    public DbSet<InvoiceCharge> InvoiceCharges => Set<InvoiceCharge>();
    public DbSet<InvoiceReturn> InvoiceReturns => Set<InvoiceReturn>();
    public DbSet<SuspendedInvoice> SuspendedInvoices => Set<SuspendedInvoice>();
    public DbSet<OrderNumberReservation> OrderNumberReservations => Set<OrderNumberReservation>();
    public DbSet<DebtPayment> DebtPayments => Set<DebtPayment>();
    public DbSet<DebtAdjustment> DebtAdjustments => Set<DebtAdjustment>();
    public DbSet<PaymentAllocation> PaymentAllocations => Set<PaymentAllocation>();
    public DbSet<LoyaltySettings> LoyaltySettings => Set<LoyaltySettings>();
    public DbSet<LoyaltyRedemption> LoyaltyRedemptions => Set<LoyaltyRedemption>();
    public DbSet<PurchaseOrder> PurchaseOrders => Set<PurchaseOrder>();
    public DbSet<PurchaseOrderItem> PurchaseOrderItems => Set<PurchaseOrderItem>();
    public DbSet<PurchaseOrderExpense> PurchaseOrderExpenses => Set<PurchaseOrderExpense>();
    public DbSet<SupplierPayment> SupplierPayments => Set<SupplierPayment>();
    public DbSet<SupplierDebtAdjustment> SupplierDebtAdjustments => Set<SupplierDebtAdjustment>();
    public DbSet<SupplierPaymentAllocation> SupplierPaymentAllocations => Set<SupplierPaymentAllocation>();
    public DbSet<LedgerBridgeEntry> LedgerBridgeEntries => Set<LedgerBridgeEntry>();
    public DbSet<CashDrawerSession> CashDrawerSessions => Set<CashDrawerSession>();
    public DbSet<CashDrawerTransaction> CashDrawerTransactions => Set<CashDrawerTransaction>();
    public DbSet<ExpenseCategory> ExpenseCategories => Set<ExpenseCategory>();
    public DbSet<AdditionalExpense> AdditionalExpenses => Set<AdditionalExpense>();
    public DbSet<Setting> Settings => Set<Setting>();
    public DbSet<AuditLog> AuditLogs => Set<AuditLog>();
    public DbSet<PosDiagnosticLog> PosDiagnosticLogs => Set<PosDiagnosticLog>();
    /// <summary>The catalog's services; the services catalog reads them under this name.</summary>
    public DbSet<ServiceItem> Services => Set<ServiceItem>();
    public DbSet<ServiceOptionPart> ServiceOptionParts => Set<ServiceOptionPart>();
    public DbSet<ServiceOrderLine> ServiceOrderLines => Set<ServiceOrderLine>();
    public DbSet<ServiceOrderMaterial> ServiceOrderMaterials => Set<ServiceOrderMaterial>();
    public DbSet<ServiceOrderPayment> ServiceOrderPayments => Set<ServiceOrderPayment>();
    public DbSet<WorkerPayment> WorkerPayments => Set<WorkerPayment>();
    public DbSet<Category> Categories => Set<Category>();
    public DbSet<ServiceItem> ServiceItems => Set<ServiceItem>();
    public DbSet<ServiceResource> ServiceResources => Set<ServiceResource>();
    public DbSet<AssetType> AssetTypes => Set<AssetType>();
    public DbSet<AssetField> AssetFields => Set<AssetField>();
    public DbSet<Customer> Customers => Set<Customer>();
    public DbSet<Supplier> Suppliers => Set<Supplier>();
    public DbSet<ServiceOption> ServiceOptions => Set<ServiceOption>();
    public DbSet<ServiceOrder> ServiceOrders => Set<ServiceOrder>();
    public DbSet<ServiceOrderStatus> ServiceOrderStatuses => Set<ServiceOrderStatus>();
    public DbSet<Worker> Workers => Set<Worker>();

    /// <summary>
    /// Provider and connection settings arrive in options and go straight to the base class; the
    /// context adds none of its own.
    /// </summary>
    public JalneVikDbContext(DbContextOptions<JalneVikDbContext> options)
        : base(options) { }

    /// <summary>
    /// EF Core builds the model once per context type and caches it, so these rules take effect at
    /// model build and in generated migrations, not per instance.
    /// </summary>
    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<ServiceItem>(entity =>
        {
            // Two sets (ServiceItems, Services) read this type, so the table is named here.
            entity.ToTable("ServiceItems");
            // Name is NOT NULL and capped at 150 characters; a longer value fails when saved.
            entity.Property(s => s.Name).IsRequired().HasMaxLength(150);
            // numeric(18,2) keeps two decimals and 16 digits before the point, so 12.345 is stored
            // to two places.
            entity.Property(s => s.Price).HasColumnType("numeric(18,2)");
            entity.Property(s => s.CommissionValue).HasColumnType("numeric(18,2)");

            // Category is linked by key only, with no navigation on either side. A hard delete of
            // a category nulls CategoryId on its services, which requires that key to be nullable.
            // Soft-deleted categories leave the key in place.
            entity.HasOne<Category>()
                  .WithMany()
                  .HasForeignKey(s => s.CategoryId)
                  .OnDelete(DeleteBehavior.SetNull);

            // Removing a service item also removes its resources in the same delete.
            entity.HasMany(s => s.Resources)
                  .WithOne()
                  .HasForeignKey(r => r.ServiceItemId)
                  .OnDelete(DeleteBehavior.Cascade);

            // Options follow the same cascade, so they never outlive their service item.
            entity.HasMany(s => s.Options)
                  .WithOne()
                  .HasForeignKey(o => o.ServiceItemId)
                  .OnDelete(DeleteBehavior.Cascade);
        });

        modelBuilder.Entity<AssetType>(entity =>
        {
            entity.Property(a => a.Name).IsRequired().HasMaxLength(100);

            // Deleting an asset type removes its field definitions along with it.
            entity.HasMany(a => a.Fields)
                  .WithOne()
                  .HasForeignKey(f => f.AssetTypeId)
                  .OnDelete(DeleteBehavior.Cascade);
        });

        modelBuilder.Entity<AssetField>(entity =>
        {
            entity.Property(f => f.Name).IsRequired().HasMaxLength(100);
            // Options is optional but limited to 2000 characters.
            entity.Property(f => f.Options).HasMaxLength(2000);

            // Indexing AssetTypeId supports loading the fields of one asset type without a scan.
            entity.HasIndex(f => f.AssetTypeId);
        });

        modelBuilder.Entity<ServiceOrderStatus>(entity =>
        {
            entity.Property(s => s.Name).IsRequired().HasMaxLength(100);
            // Color is required and capped at nine characters; longer values fail on save.
            entity.Property(s => s.Color).IsRequired().HasMaxLength(9);
        });

        modelBuilder.Entity<Worker>(entity =>
        {
            entity.Property(w => w.Name).IsRequired().HasMaxLength(100);
            entity.Property(w => w.Phone).HasMaxLength(30);
            // Commission uses the same two-decimal precision as the service item's own commission
            // value.
            entity.Property(w => w.CommissionValue).HasColumnType("numeric(18,2)");
        });

        // A category takes each size group at most once; the pair is the key.
        modelBuilder.Entity<CategorySizeGroup>().HasKey(l => new { l.CategoryId, l.SizeGroupId });
        // A deleted category is kept with its flag set and is read only through IgnoreQueryFilters.
        modelBuilder.Entity<Category>().HasQueryFilter(c => !c.IsDeleted);
        // So are deleted expenses and expense categories (ExpenseService only sets the flag).
        modelBuilder.Entity<AdditionalExpense>().HasQueryFilter(e => !e.IsDeleted);
        modelBuilder.Entity<ExpenseCategory>().HasQueryFilter(c => !c.IsDeleted);

        // These helpers run last, so any fluent setting they repeat for an entity configured above
        // replaces the earlier one.
        ConfigureServiceParts(modelBuilder);
        ConfigureVariantsAndHistory(modelBuilder);
    }
}
