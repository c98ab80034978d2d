/*
 * Tests the supplier and purchase order screens through their view models, resolved from a scope
 * with an admin logged in. The supplier tests add a supplier from the form, record a manual debt
 * and a part payment through the screen's dialogs, and keep the chosen supplier through a search.
 * The order tests use PurchaseOrderTests.OpenShopAsync: 5 Flour, the supplier Mill and a shift of
 * 500. They build an order on the create screen and receive it with an expense and a part payment,
 * check which commands each user's permissions allow, search by supplier in lower case, put an
 * expense on pay later, save a variant line, and check that the receive view loads its products.
 * Dialog confirmations start a second command on the screen, whose ExecutionTask the tests await
 * before they check the results.
 */
using JalneVik.Desktop.ViewModels.Products;
using JalneVik.Desktop.ViewModels.PurchaseOrders;
using JalneVik.Desktop.ViewModels.Suppliers;

namespace JalneVik.Tests.PurchaseOrders;

/// <summary>
/// The purchase order and supplier screens as the container builds them, with an admin logged in
/// and an open drawer shift of 500.
/// </summary>
[Collection(DataFolderCollection.Name)]
public class PurchaseOrderScreenTests
{
    [Fact]
    public async Task A_supplier_added_from_the_form_gets_a_manual_debt_and_pays_part_of_it()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (scope, admin) = await root.LoggedInAsync();
        // Opens a drawer shift of 500 for the supplier payment to draw on.
        await scope.OpenShiftAsync(500m, admin.Id);
        var vm = scope.GetRequiredService<SuppliersViewModel>();
        await vm.InitializeAsync();

        vm.NewSupplierCommand.Execute(null);
        vm.EditingSupplier!.Name = "Mill";
        vm.EditingSupplier.Phone = "0555 123 456";
        // Saving adds the new supplier and selects it, which the next two checks rely on.
        await vm.SaveSupplierCommand.ExecuteAsync(null);
        Assert.Null(vm.ErrorMessage);
        Assert.Equal("Mill", vm.SelectedSupplier!.Name);

        vm.OpenManualDebtCommand.Execute(null);
        vm.ManualDebtDialog!.Amount = 200m;
        vm.ManualDebtDialog.Reason = "Old invoice";
        // The dialog's confirm starts the screen's ConfirmManualDebtCommand without waiting for
        // it, so that command's task is awaited next.
        vm.ManualDebtDialog.ConfirmCommand.Execute(null);
        await vm.ConfirmManualDebtCommand.ExecutionTask!;
        // The manual debt of 200 is now the balance.
        Assert.Equal(200m, vm.Balance);

        await vm.OpenPaymentCommand.ExecuteAsync(null);
        vm.PaymentDialog!.Amount = 50m;
        vm.PaymentDialog.ConfirmCommand.Execute(null);
        await vm.ConfirmPaymentCommand.ExecutionTask!;

        Assert.Null(vm.ErrorMessage);
        // A null dialog shows the payment closed it.
        Assert.Null(vm.PaymentDialog);
        // 200 less the 50 paid leaves 150, on the screen and in the supplier list alike.
        Assert.Equal(150m, vm.Balance);
        Assert.Equal(150m, Assert.Single(vm.Suppliers).TotalDebt);
        // One ledger row for the manual debt and one for the payment.
        Assert.Equal(2, vm.Ledger.Count);
    }

    [Fact]
    public async Task A_search_on_the_suppliers_screen_keeps_the_chosen_suppliers_balance_and_ledger()
    {
        await using var root = await ApplicationContainer.CreateAsync();
        var (scope, _) = await root.LoggedInAsync();
        var suppliers = scope.GetRequiredService<ISupplierService>();
        // Mill starts with 300 owed; that opening balance gives the one ledger row checked at the
        // end.
        var mill = await suppliers.CreateAsync(new Supplier { Name = "Mill", Phone = "0555 123 456", TotalDebt = 300m });
        await suppliers.CreateAsync(new Supplier { Name = "Dairy", Phone = "0555 654 321" });
        var vm = scope.GetRequiredService<SuppliersViewModel>();
        await vm.InitializeAsync();
        // The screen's list box, bound to SelectedSupplier, lets go of its choice when the list is emptied.
        vm.Suppliers.CollectionChanged += (_, e) =>
        {
            if (e.Action == System.Collections.Specialized.NotifyCollectionChangedAction.Reset) vm.SelectedSupplier = null;
        };
        vm.SelectedSupplier = vm.Suppliers.Single(s => s.Id == mill.Id);
        // The ledger loads in the background once a supplier is chosen.
        for (var i = 0; i < 100 && vm.Ledger.Count == 0; i++) await Task.Delay(50);

        // "Mil" matches Mill but not Dairy, so the list shrinks to one entry.
        vm.SearchText = "Mil";
        for (var i = 0; i < 100 && vm.Suppliers.Count != 1; i++) await Task.Delay(50);
        // Waits up to a further second for the ledger to fill again after the reset cleared the
        // selection.
        for (var i = 0; i < 20 && vm.Ledger.Count == 0; i++) await Task.Delay(50);

        Assert.Equal("Mill", vm.SelectedSupplier!.Name);
        // The balance and ledger must still be Mill's after the search.
        Assert.Equal((300m, 1), (vm.Balance, vm.Ledger.Count));
    }

    [Fact]
    public async Task An_order_made_on_the_screen_is_received_with_a_transport_expense_and_a_part_payment()
    {
        await using var shop = await PurchaseOrderTests.OpenShopAsync();
        var vm = shop.Get<PurchaseOrdersViewModel>();
        await vm.InitializeAsync();

        await vm.NewOrderCommand.ExecuteAsync(null);
        var create = vm.CreateOrderViewModel;
        create.SelectedSupplier = create.Suppliers.Single(s => s.Id == shop.Supplier.Id);
        // Adds a line for the shop's Flour, as picking it from the search results would.
        create.PickSearchResultCommand.Execute(new ProductListItemViewModel(shop.Product));
        create.Items[0].Quantity = 10;
        create.Items[0].UnitCost = 8;
        await create.SaveOrderCommand.ExecuteAsync(null);
        var order = Assert.Single(vm.Orders);
        // 10 units at 8 each make 80.
        Assert.Equal(80m, order.Total);

        await vm.OpenReceiveCommand.ExecuteAsync(order);
        var expenses = vm.ExpenseDialog!;
        expenses.SelectedExpenseType = expenses.ExpenseTypes[0];
        expenses.NewAmount = 20m;
        expenses.AddExpenseCommand.Execute(null);
        // An expense of the first type is expected to affect the drawer.
        Assert.True(Assert.Single(vm.ReceiveExpenses).AffectsCashDrawer);
        // A part payment of 30 from the drawer instead of paying the full order.
        vm.ReceiveDialog!.IsFullPayment = false;
        vm.ReceiveDialog.PaymentAmount = 30m;
        vm.ReceiveDialog.IsPayFromDrawer = true;
        await vm.ReceiveDialog.ConfirmCommand.ExecuteAsync(null);

        Assert.Null(vm.ErrorMessage);
        Assert.False(vm.IsReceiveDialogOpen);
        Assert.Equal(PurchaseOrderStatus.Received, Assert.Single(vm.Orders).Status);
        // 5 in stock plus the 10 received.
        Assert.Equal(15m, await shop.StockAsync());
        // The goods' 80 less the 30 paid; the transport expense does not add to the debt.
        Assert.Equal(50m, await shop.DebtAsync());
    }

    [Fact]
    public async Task A_user_who_may_only_create_orders_can_neither_receive_nor_void_one_from_the_list_and_one_who_may_only_view_cannot_start_one()
    {
        await using var shop = await PurchaseOrderTests.OpenShopAsync();
        var order = await shop.Get<IPurchaseOrderService>().CreateAsync(new PurchaseOrder { SupplierId = shop.Supplier.Id, UserId = shop.Admin.Id });
        var auth = shop.Get<IAuthService>();
        // The viewer may only see orders; the buyer may see and create them.
        var viewer = await auth.CreateUserAsync("Secret#123", "Viewer", permissions: new Dictionary<string, bool> { [JalneVik.Core.Constants.PermissionKeys.PurchaseOrderView] = true });
        var buyer = await auth.CreateUserAsync("Secret#123", "Buyer", permissions: new Dictionary<string, bool> { [JalneVik.Core.Constants.PermissionKeys.PurchaseOrderView] = true, [JalneVik.Core.Constants.PermissionKeys.PurchaseOrderCreate] = true });
        await auth.LoginAsync(viewer.Id, "Secret#123");
        // A view model resolved while the viewer is logged in cannot start an order.
        Assert.False(shop.Get<PurchaseOrdersViewModel>().NewOrderCommand.CanExecute(null));
        await auth.LoginAsync(buyer.Id, "Secret#123");
        // A fresh view model is resolved after the buyer logs in.
        var vm = shop.Get<PurchaseOrdersViewModel>();

        Assert.True(vm.NewOrderCommand.CanExecute(null));
        Assert.False(vm.OpenReceiveCommand.CanExecute(order));
        // Creating orders is not enough to receive or void one.
        Assert.False(vm.VoidOrderCommand.CanExecute(order));
    }

    [Fact]
    public async Task The_order_list_finds_an_order_by_its_supplier_typed_in_lower_case()
    {
        await using var shop = await PurchaseOrderTests.OpenShopAsync();
        await shop.Get<IPurchaseOrderService>().CreateAsync(new PurchaseOrder { SupplierId = shop.Supplier.Id, UserId = shop.Admin.Id });
        var vm = shop.Get<PurchaseOrdersViewModel>();

        // The supplier is stored as "Mill"; the lower-case search must still find the order.
        vm.SearchText = "mill";
        await vm.ReloadCommand.ExecuteAsync(null);

        Assert.Equal("Mill", Assert.Single(vm.Orders).Supplier?.Name);
    }

    [Fact]
    public async Task An_expense_added_to_pay_later_reads_pay_later_and_goes_onto_the_suppliers_debt()
    {
        await using var shop = await PurchaseOrderTests.OpenShopAsync();
        var order = await shop.Get<IPurchaseOrderService>().CreateAsync(new PurchaseOrder { SupplierId = shop.Supplier.Id, UserId = shop.Admin.Id });
        var vm = shop.Get<PurchaseOrdersViewModel>();
        await vm.OpenReceiveCommand.ExecuteAsync(order);
        var expenses = vm.ExpenseDialog!;
        // The second expense type, with the third payment method, which the checks below show is
        // pay later.
        expenses.SelectedExpenseType = expenses.ExpenseTypes[1];
        expenses.NewAmount = 15m;
        expenses.SelectedPaymentMethod = expenses.AvailablePaymentMethods[2];
        expenses.AddExpenseCommand.Execute(null);
        await vm.ReceiveDialog!.ConfirmCommand.ExecuteAsync(null);

        // The row's label is the pay-later label key as the test sees it, without translation.
        Assert.Equal("Po_Payment_Pay_Later", Assert.Single(expenses.Rows).PaymentLabel);
        // The order has no lines, so the supplier's debt is just the 15 expense.
        Assert.Equal(15m, await shop.DebtAsync());
    }

    [Fact]
    public async Task A_variant_picked_on_an_order_line_is_saved_with_the_line()
    {
        await using var shop = await PurchaseOrderTests.OpenShopAsync();
        var red = new ProductVariant { Product = new Product { Name = "T-shirt", HasVariants = true }, Color = new ProductColor { Name = "Red" } };
        await shop.Scope.SeedAsync(red);
        var create = shop.Get<CreatePurchaseOrderViewModel>();
        await create.InitializeAsync();
        create.SelectedSupplier = create.Suppliers.Single();
        // The line starts on the product; choosing the color on it below picks the red variant.
        create.PickSearchResultCommand.Execute(new ProductListItemViewModel(red.Product));

        create.Items.Single().SelectedColor = red.Color;
        await create.SaveOrderCommand.ExecuteAsync(null);

        await using var db = await shop.Factory.CreateDbContextAsync();
        // The saved line carries red's variant id.
        Assert.Equal(red.Id, db.PurchaseOrderItems.Single().ProductVariantId);
    }

    [Fact]
    public async Task The_order_opened_to_receive_names_the_product_of_each_line()
    {
        await using var shop = await PurchaseOrderTests.OpenShopAsync();
        var vm = shop.Get<PurchaseOrdersViewModel>();
        await vm.InitializeAsync();
        await vm.NewOrderCommand.ExecuteAsync(null);
        var create = vm.CreateOrderViewModel;
        create.SelectedSupplier = create.Suppliers.Single(s => s.Id == shop.Supplier.Id);
        create.PickSearchResultCommand.Execute(new ProductListItemViewModel(shop.Product));
        await create.SaveOrderCommand.ExecuteAsync(null);

        await vm.OpenReceiveCommand.ExecuteAsync(Assert.Single(vm.Orders));

        // The received order's lines have their products loaded, so each can show its name.
        Assert.Equal(shop.Product.Name, Assert.Single(vm.SelectedOrder!.Items).Product?.Name);
    }
}
