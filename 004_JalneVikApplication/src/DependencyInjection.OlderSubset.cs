using FluentValidation;
using Microsoft.Extensions.DependencyInjection;
using System.Reflection;

using JalneVik.Application.Interfaces;
using JalneVik.Application.Services;

namespace JalneVik.Application
{
    public static class DependencyInjection
    {
        public static IServiceCollection AddApplication(this IServiceCollection services)
        {
            // Register FluentValidation validators from the current assembly
            services.AddValidatorsFromAssembly(Assembly.GetExecutingAssembly());

            // --- App Level Services (Singletons) ---
            // These services maintain state across the application lifecycle, decoupling UI interactions

            services.AddSingleton<IUserSession, UserSession>();
            services.AddSingleton<IAuthService, AuthService>();
            services.AddSingleton<IAuditService, AuditService>(); 

            
            services.AddScoped<IProductService, ProductService>();

            // 2. Sales & Invoice Services
            services.AddScoped<IQuickButtonService, QuickButtonService>();
            services.AddScoped<IInvoiceService, InvoiceService>();

            // 3. CRM (Customers & Suppliers)
            services.AddScoped<ICustomerService, CustomerService>();
            services.AddScoped<ISupplierService, SupplierService>();

            // 4. Inventory & Operations
            services.AddScoped<IInventoryService, InventoryService>();

            // 5. Reporting & Dashboard
            services.AddScoped<IReportingService, ReportingService>();

            // 6. Procurement (Purchasing)
            services.AddScoped<IPurchaseOrderService, PurchaseOrderService>();

            // 7. Hardware Integration
            services.AddScoped<IBarcodeService, BarcodeService>();

            // 8. Finance & Debts
            services.AddScoped<IDebtService, DebtService>();

            // 9. Cash Management
            services.AddScoped<ICashDrawerService, CashDrawerService>();

            // 10. Supplier Debts
            services.AddScoped<ISupplierDebtService, SupplierDebtService>();

            // 12. Backup & Restore
            services.AddScoped<IBackupService, BackupService>();

            // Excel Export/Import
            services.AddScoped<IExcelService, ExcelService>();

            // 13. Expense Tracking
            services.AddScoped<IExpenseService, ExpenseService>();

            // 14. Category Management
            services.AddScoped<ICategoryService, CategoryService>();

            return services;
        }
    }
}
