using Microsoft.EntityFrameworkCore;
using JalneVik.Core.Entities;
using JalneVik.Core.Interfaces;

namespace JalneVik.Infrastructure.Data;

public partial class JalneVikDbContext : DbContext
{
    /// <summary>
    /// Each set is read through Set&lt;T&gt;() and has no setter, so callers cannot swap it out.
    /// </summary>
    public DbSet<Tenant> Tenants => Set<Tenant>();
    public DbSet<TenantBranding> TenantBrandings => Set<TenantBranding>();
    public DbSet<Country> Countries => Set<Country>();
    public DbSet<Currency> Currencies => Set<Currency>();
    public DbSet<FiscalRegime> FiscalRegimes => Set<FiscalRegime>();
    public DbSet<JalneVikUser> JalneVikUsers => Set<JalneVikUser>();
    public DbSet<AssetRecord> AssetRecords => Set<AssetRecord>();
    public DbSet<Category> Categories => Set<Category>();
    public DbSet<PaymentMethod> PaymentMethods => Set<PaymentMethod>();
    public DbSet<ServiceItem> ServiceItems => Set<ServiceItem>();
    public DbSet<ServiceResource> ServiceResources => Set<ServiceResource>();
    public DbSet<AssetType> AssetTypes => Set<AssetType>();
    public DbSet<AssetField> AssetFields => Set<AssetField>();
    public DbSet<Customer> Customers => Set<Customer>();
    public DbSet<Supplier> Suppliers => Set<Supplier>();
    public DbSet<ServiceOption> ServiceOptions => Set<ServiceOption>();
    public DbSet<ServiceOrder> ServiceOrders => Set<ServiceOrder>();
    public DbSet<ServiceOrderStatus> ServiceOrderStatuses => Set<ServiceOrderStatus>();
    public DbSet<ServiceOrderAttachment> ServiceOrderAttachments => Set<ServiceOrderAttachment>();
    public DbSet<ServiceOrderOption> ServiceOrderOptions => Set<ServiceOrderOption>();
    public DbSet<ServiceOrderResourceConsumption> ServiceOrderResourceConsumptions => Set<ServiceOrderResourceConsumption>();
    public DbSet<ServiceOrderResource> ServiceOrderResources => Set<ServiceOrderResource>();
    public DbSet<Worker> Workers => Set<Worker>();
    public DbSet<WorkerDailyUse> WorkerDailyUses => Set<WorkerDailyUse>();
    public DbSet<ResourceMovement> ResourceMovements => Set<ResourceMovement>();
    public DbSet<ServiceOrderAssetPhoto> ServiceOrderAssetPhotos => Set<ServiceOrderAssetPhoto>();
    public DbSet<ServiceOrderAssetField> ServiceOrderAssetFields => Set<ServiceOrderAssetField>();
    public DbSet<ServiceShift> ServiceShifts => Set<ServiceShift>();
    public DbSet<ServiceNotification> ServiceNotifications => Set<ServiceNotification>();
    public DbSet<CompanyExpense> CompanyExpenses => Set<CompanyExpense>();
    public DbSet<WorkerDailySummary> WorkerDailySummaries => Set<WorkerDailySummary>();
    public DbSet<MaintenancePlan> MaintenancePlans => Set<MaintenancePlan>();
    public DbSet<ServiceCampaign> ServiceCampaigns => Set<ServiceCampaign>();
    public DbSet<CurrencyRate> CurrencyRates => Set<CurrencyRate>();
    public DbSet<ConvertedServiceOrder> ConvertedServiceOrders => Set<ConvertedServiceOrder>();
    public DbSet<ConvertedWorkerProduction> ConvertedWorkerProductions => Set<ConvertedWorkerProduction>();
    public DbSet<ConvertedCompanyExpense> ConvertedCompanyExpenses => Set<ConvertedCompanyExpense>();

    /// <summary>
    /// The provider and connection come in through options, so this context makes no connection
    /// choice of its own.
    /// </summary>
    public JalneVikDbContext(DbContextOptions<JalneVikDbContext> options)
        : base(options) { }

    protected override void OnModelCreating(ModelBuilder modelBuilder)
    {
        modelBuilder.Entity<ServiceItem>(entity =>
        {
            entity.Property(s => s.Name).IsRequired().HasMaxLength(150);
            // Two decimal places with up to 16 digits before the point, so 9999999999999999.99 is
            // the largest value that fits.
            entity.Property(s => s.Price).HasColumnType("numeric(18,2)");
            entity.Property(s => s.CommissionValue).HasColumnType("numeric(18,2)");

            // Deleting a Category keeps its service items and clears their CategoryId, so
            // CategoryId must stay nullable.
            entity.HasOne<Category>()
                  .WithMany()
                  .HasForeignKey(s => s.CategoryId)
                  .OnDelete(DeleteBehavior.SetNull);

            // Deleting a ServiceItem also deletes its resources, so the rows go with their item.
            entity.HasMany(s => s.Resources)
                  .WithOne()
                  .HasForeignKey(r => r.ServiceItemId)
                  .OnDelete(DeleteBehavior.Cascade);

            // Options follow the same rule: they are deleted with their ServiceItem.
            entity.HasMany(s => s.Options)
                  .WithOne()
                  .HasForeignKey(o => o.ServiceItemId)
                  .OnDelete(DeleteBehavior.Cascade);
        });

        modelBuilder.Entity<AssetType>(entity =>
        {
            entity.Property(a => a.Name).IsRequired().HasMaxLength(100);

            // Deleting an AssetType deletes its field definitions with it.
            entity.HasMany(a => a.Fields)
                  .WithOne()
                  .HasForeignKey(f => f.AssetTypeId)
                  .OnDelete(DeleteBehavior.Cascade);
        });

        modelBuilder.Entity<AssetField>(entity =>
        {
            entity.Property(f => f.Name).IsRequired().HasMaxLength(100);
            // Options is optional and capped at 2000 characters.
            entity.Property(f => f.Options).HasMaxLength(2000);

            // Indexes AssetTypeId so that an asset type's fields can be looked up by that key.
            entity.HasIndex(f => f.AssetTypeId);
        });

        modelBuilder.Entity<ServiceOrderStatus>(entity =>
        {
            entity.Property(s => s.Name).IsRequired().HasMaxLength(100);
            // Holds at most nine characters.
            entity.Property(s => s.Color).IsRequired().HasMaxLength(9);
        });

        modelBuilder.Entity<Worker>(entity =>
        {
            entity.Property(w => w.Name).IsRequired().HasMaxLength(100);
            entity.Property(w => w.Phone).HasMaxLength(30);
            // Uses the same precision as the ServiceItem price and commission, so the two
            // commissions hold the same range and scale.
            entity.Property(w => w.CommissionValue).HasColumnType("numeric(18,2)");
        });
    }
}
