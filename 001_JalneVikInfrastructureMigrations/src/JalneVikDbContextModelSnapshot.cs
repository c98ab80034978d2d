/*
 * Describes the relational model of JalneVikDbContext as EF Core's migration tooling sees it: ten
 * entity types with their properties, column types, keys, indexes and table names. When a new
 * migration is added, the tooling compares the current model with this snapshot to decide which
 * schema operations to emit, so the snapshot has to match the schema that the applied migrations
 * produce. BuildModel registers the entities one after another on a single ModelBuilder. Only flat
 * columns, primary keys and indexes on scalar columns are configured here; no relationships or
 * navigations are. Decimal and date values map to TEXT columns throughout, and bool and int values
 * map to INTEGER.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;
using Microsoft.EntityFrameworkCore.Storage.ValueConversion;
using JalneVik.Infrastructure.Data;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    partial class JalneVikDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// EF Core calls this to rebuild the model from the snapshot. Its result depends only on
        /// the literal calls below, so any edit here changes what the next migration's comparison
        /// sees and what operations it generates.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            // Records EF Core's product version as a model annotation. It is metadata only and
            // creates no column or table.
            modelBuilder.HasAnnotation("ProductVersion", "9.0.0");

            // AppSettings is a key/value table whose primary key is the string Key itself, with no
            // value generation. Callers must supply Key, and saving a second row with an existing
            // Key violates the primary key.
            modelBuilder.Entity("JalneVik.Core.Models.AppSettings", b =>
                {
                    // Under #nullable disable, a string maps to a nullable column unless it is
                    // marked IsRequired. Key is the exception: EF Core treats key properties as
                    // required, so it cannot be null.
                    b.Property<string>("Key")
                        .HasColumnType("TEXT");

                    // Value stays nullable, so a setting can exist with no value, and anything
                    // that reads it has to handle null.
                    b.Property<string>("Value")
                        .HasColumnType("TEXT");

                    b.HasKey("Key");

                    b.ToTable("AppSettings");
                });

            // BuyRequest uses a generated integer key and holds many money and snapshot columns.
            // Apart from its primary key, it declares no index.
            modelBuilder.Entity("JalneVik.Core.Models.BuyRequest", b =>
                {
                    // ValueGeneratedOnAdd lets the database assign Id on insert. New entities
                    // should leave Id at 0 so EF Core omits it from the INSERT and reads back the
                    // assigned value.
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("AdminNote")
                        .HasColumnType("TEXT");

                    // A bool is stored in an INTEGER column as 0 or 1.
                    b.Property<bool>("AutoCreateOrder")
                        .HasColumnType("INTEGER");

                    // Decimals are stored as TEXT, which keeps their exact digits on a round trip.
                    // SQL comparisons and ORDER BY on such a column compare strings, though, so
                    // '10.5' sorts before '9.0'.
                    b.Property<decimal>("ConvertedToCny")
                        .HasColumnType("TEXT");

                    // DateTimeOffset is stored as TEXT too. The value is not nullable, so every
                    // buy request row carries a CreatedAt.
                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("CustomerNote")
                        .HasColumnType("TEXT");

                    // CustomerProfileId is a non-nullable int, so every row holds some customer
                    // id. This model declares no foreign key or index for it, so the database does
                    // not check it against CustomerProfiles.Id.
                    b.Property<int>("CustomerProfileId")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("ExchangeRate")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ExchangeRateApiCostRate")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ExchangeRateCurrencyServiceChargeRate")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("GoodsPriceNative")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("GrossProfit")
                        .HasColumnType("TEXT");

                    // Items is a non-nullable int, while Quantity further down is int?, so only
                    // Quantity can be NULL.
                    b.Property<int>("Items")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("ItemsTotalNative")
                        .HasColumnType("TEXT");

                    b.Property<bool>("ManualOverride")
                        .HasColumnType("INTEGER");

                    // IsRequired makes OriginUrl NOT NULL, so an insert with a null OriginUrl
                    // fails. An empty string still passes.
                    b.Property<string>("OriginUrl")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("PaymentCode")
                        .HasColumnType("TEXT");

                    // The ? makes ProcessedAt nullable, unlike CreatedAt, which always holds a
                    // value.
                    b.Property<DateTimeOffset?>("ProcessedAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("ProcessedBy")
                        .HasColumnType("TEXT");

                    b.Property<string>("ProductName")
                        .HasColumnType("TEXT");

                    b.Property<string>("ProductSnapshotJson")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ProfitMarkupPercent")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ProfitMarkupRmb")
                        .HasColumnType("TEXT");

                    b.Property<int?>("Quantity")
                        .HasColumnType("INTEGER");

                    // The Raw* strings are TEXT columns with no length limit configured, so each
                    // value is stored whole whatever its size.
                    b.Property<string>("RawCookies")
                        .HasColumnType("TEXT");

                    b.Property<string>("RawFormData")
                        .HasColumnType("TEXT");

                    b.Property<string>("RawHeaders")
                        .HasColumnType("TEXT");

                    b.Property<string>("RawMethod")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("RealCostForeign")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("RealCostRub")
                        .HasColumnType("TEXT");

                    // Source is an int column here. Product has a Source property that is a
                    // decimal, so the two are not interchangeable in raw SQL.
                    b.Property<int>("Source")
                        .HasColumnType("INTEGER");

                    // Status is a required string, not an int-backed enum column. SQL filters on
                    // it compare text exactly, including case.
                    b.Property<string>("Status")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("TaobaoAccountName")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TotalMarkupRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TotalReclaimedFromRefunds")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TotalRefundedRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TotalSalePriceRub")
                        .HasColumnType("TEXT");

                    // VariantsJson holds JSON as plain TEXT. The schema does not check that it
                    // parses or what shape it has; that falls to whichever code reads it.
                    b.Property<string>("VariantsJson")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // The table name is set explicitly in plural form, so raw SQL must use
                    // BuyRequests, not the entity name.
                    b.ToTable("BuyRequests");
                });

            // CustomerProfile has a generated int key, a set of percentage and markup decimals and
            // three independent flags. It has no index beyond the primary key.
            modelBuilder.Entity("JalneVik.Core.Models.CustomerProfile", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    // Non-nullable decimals default to 0m in C#. A profile saved without setting
                    // them stores zero, not NULL.
                    b.Property<decimal>("DiscountPercent")
                        .HasColumnType("TEXT");

                    // IsBlocked, IsVip and IsWhitelisted are separate columns, and nothing in the
                    // schema stops a row from having all three set.
                    b.Property<bool>("IsBlocked")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsVip")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IsWhitelisted")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Markup1688Percent")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("MarkupPercent")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("MarkupRuRmb")
                        .HasColumnType("TEXT");

                    // MaxTier is required, so a new profile must carry a non-null tier string
                    // before it can be saved.
                    b.Property<string>("MaxTier")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // This timestamp is nullable, while MaxTierEarningsRmb below is a non-nullable
                    // decimal that stores 0 when unset.
                    b.Property<DateTimeOffset?>("MaxTierEarnedAt")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("MaxTierEarningsRmb")
                        .HasColumnType("TEXT");

                    // MaxTierEarnedAt1 is its own nullable column. It is stored and updated apart
                    // from MaxTierEarnedAt.
                    b.Property<DateTimeOffset?>("MaxTierEarnedAt1")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // The CustomerProfiles table is addressed by Id only; queries on the flags or
                    // on MaxTier have no index to use.
                    b.ToTable("CustomerProfiles");
                });

            // KnownClientReferral tracks one row per RefId, as the unique index below enforces,
            // along with sighting timestamps and accumulated totals.
            modelBuilder.Entity("JalneVik.Core.Models.KnownClientReferral", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    // LastSeenAt and LastSeenRefId are nullable, so a row can exist before any
                    // sighting is recorded.
                    b.Property<DateTimeOffset?>("LastSeenAt")
                        .HasColumnType("TEXT");

                    b.Property<string>("LastSeenRefId")
                        .HasColumnType("TEXT");

                    b.Property<string>("LastSeenSnapshotJson")
                        .HasColumnType("TEXT");

                    // PromotedToOrderAt is nullable. NULL and a timestamp are the only two states
                    // this column can express.
                    b.Property<DateTimeOffset?>("PromotedToOrderAt")
                        .HasColumnType("TEXT");

                    // RefId is required, and because it also carries a unique index, every row has
                    // a distinct, non-null RefId.
                    b.Property<string>("RefId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // TotalReferredQuantity is a decimal and can hold fractions, while
                    // TotalReferredServings below is an int and cannot.
                    b.Property<decimal>("TotalReferredQuantity")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TotalReferredRmb")
                        .HasColumnType("TEXT");

                    b.Property<int>("TotalReferredServings")
                        .HasColumnType("INTEGER");

                    b.Property<string>("UserAgent")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // The unique index rejects a second row with the same RefId; SaveChanges then
                    // throws a DbUpdateException. Code that inserts should look up RefId first.
                    // The index also speeds up lookups by RefId.
                    b.HasIndex("RefId")
                        .IsUnique();

                    // The table name is set explicitly, so raw SQL must use KnownClientReferrals.
                    b.ToTable("KnownClientReferrals");
                });

            // Notification rows hold a required Message, an optional Title and channel/severity
            // strings, with flags for read state and admin visibility.
            modelBuilder.Entity("JalneVik.Core.Models.Notification", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // AdminOnly is non-nullable, so every notification is either admin-only or
                    // not; there is no unset state.
                    b.Property<bool>("AdminOnly")
                        .HasColumnType("INTEGER");

                    b.Property<string>("Channel")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    // Message is the only required text here. Title, Channel and Severity may all
                    // be NULL.
                    b.Property<string>("Message")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Read has no index, so filtering for unread notifications scans the whole
                    // table.
                    b.Property<bool>("Read")
                        .HasColumnType("INTEGER");

                    // Severity is a free-form string with no check constraint, so any text is
                    // accepted.
                    b.Property<string>("Severity")
                        .HasColumnType("TEXT");

                    b.Property<string>("Title")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.ToTable("Notifications");
                });

            // OrderItem holds one line of an order. It is found by OrderId through the non-unique
            // index below and carries pricing, fee, refund and override columns.
            modelBuilder.Entity("JalneVik.Core.Models.OrderItem", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("AgentPurchasePriceRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("CostRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("DeliveryCostPerItemRub")
                        .HasColumnType("TEXT");

                    // DeliveryMethod is required text, so an item cannot be saved without one.
                    b.Property<string>("DeliveryMethod")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // The nullable *Override columns keep NULL apart from 0, so readers can tell
                    // an unset override from an explicit zero.
                    b.Property<decimal?>("DeliveryOverride")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("DeliveryRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("HandlingAmountRub")
                        .HasColumnType("TEXT");

                    // HandlingApplied and HandlingRate are non-nullable, while
                    // HandlingRateOverride is nullable. An item always has a stored rate, and the
                    // override may be missing.
                    b.Property<bool>("HandlingApplied")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("HandlingRate")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("HandlingRateOverride")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("HandlingRmb")
                        .HasColumnType("TEXT");

                    // A bool? column has three states: NULL, 0 and 1. Code that reads it must
                    // handle NULL as well as true and false.
                    b.Property<bool?>("IncludeHandlingFeeOverride")
                        .HasColumnType("INTEGER");

                    b.Property<decimal?>("IncludePriceOverrideRmb")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IncludeServiceCharges")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("LineTotalNative")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("LineTotalRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("LocalDeliveryAccumulatedRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("LocalDeliveryRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("MarkupFeeRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("MarkupPercentOverride")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("MarkupRmbOverride")
                        .HasColumnType("TEXT");

                    // NotIncludedItem is also a three-state bool?, unlike the non-nullable
                    // IncludeServiceCharges above.
                    b.Property<bool?>("NotIncludedItem")
                        .HasColumnType("INTEGER");

                    // OriginUrl is required here as it is on BuyRequest and Product, so an empty
                    // string is the only way to store "no URL".
                    b.Property<string>("OriginUrl")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // OrderId is a non-nullable int with an index but no foreign key in this
                    // model, so the database does not check that the order exists.
                    b.Property<int>("OrderId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("PaymentCode")
                        .HasColumnType("TEXT");

                    b.Property<string>("ProductName")
                        .HasColumnType("TEXT");

                    b.Property<string>("Profile")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ProfitMarkupPercent")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ProfitMarkupRmb")
                        .HasColumnType("TEXT");

                    // Quantity, Rank and RefundedQuantity are non-nullable ints and store 0 when
                    // unset.
                    b.Property<int>("Quantity")
                        .HasColumnType("INTEGER");

                    b.Property<int>("Rank")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("ReclaimedRmb")
                        .HasColumnType("TEXT");

                    // No check constraint links RefundedQuantity to Quantity; any such rule has to
                    // be kept outside the schema.
                    b.Property<int>("RefundedQuantity")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("RefundedRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("RefundedTotalRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("RefundedUnitRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ServiceFeeRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ServiceFeeRmbOverride")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ShareInCartaoRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ShareInExpoFretRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ShareInExpoTaxRmb")
                        .HasColumnType("TEXT");

                    b.Property<bool>("ShowProductDetailOverride")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("SubTotalNative")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("SubTotalRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("SubTotalRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("SystemCostRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TaobaoShippingRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TaobaoShippingRub")
                        .HasColumnType("TEXT");

                    // Unlike most *Override columns, these three are non-nullable and store 0 when
                    // unset. TaxServiceFees1688Override is an int column, so fractional values
                    // cannot be stored in it.
                    b.Property<decimal>("TaxRateAlibabaOverride")
                        .HasColumnType("TEXT");

                    b.Property<int>("TaxServiceFees1688Override")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("TaxServiceFeesOverride")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TotalMarkupRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TransactionFeeRate")
                        .HasColumnType("TEXT");

                    // TransactionFeeRateOverride is nullable, beside the non-nullable
                    // TransactionFeeRate above, so each item always has a base rate.
                    b.Property<decimal?>("TransactionFeeRateOverride")
                        .HasColumnType("TEXT");

                    b.Property<string>("Tutorial")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("UnitPriceNative")
                        .HasColumnType("TEXT");

                    // UnitQuantity is an int here but a decimal on Product, so copying a
                    // fractional product value into it needs a conversion.
                    b.Property<int>("UnitQuantity")
                        .HasColumnType("INTEGER");

                    // VariantsJson is unchecked TEXT, as on BuyRequest; nothing in the schema
                    // keeps the two copies in step.
                    b.Property<string>("VariantsJson")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // The index on OrderId is not unique, so an order can have many items, and
                    // loading the items of one order uses this index instead of scanning.
                    b.HasIndex("OrderId");

                    // The table name is set explicitly, so raw SQL must use OrderItems.
                    b.ToTable("OrderItems");
                });

            // OrderPayment records payments against an order by OrderId. It holds the amount,
            // method, proof path and a remaining amount, and it is indexed like OrderItem.
            modelBuilder.Entity("JalneVik.Core.Models.OrderPayment", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("Amount")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CreatedAt")
                        .HasColumnType("TEXT");

                    // CreatedBy is a required string here, while Order.CreatedBy is an int. The
                    // two are not comparable without a conversion.
                    b.Property<string>("CreatedBy")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // ElectronicDate and Electronic are both nullable and stored separately, so
                    // the schema allows any mix of NULL and non-NULL values between them.
                    b.Property<DateTimeOffset?>("ElectronicDate")
                        .HasColumnType("TEXT");

                    b.Property<bool?>("Electronic")
                        .HasColumnType("INTEGER");

                    b.Property<int>("OrderId")
                        .HasColumnType("INTEGER");

                    // PaymentMethod and Type are required strings, so every payment must carry
                    // both before it can be saved.
                    b.Property<string>("PaymentMethod")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // ProofPath is stored only as a string. The database holds no file content and
                    // does not check that the path exists.
                    b.Property<string>("ProofPath")
                        .HasColumnType("TEXT");

                    b.Property<int>("Rank")
                        .HasColumnType("INTEGER");

                    // RemainingAmount is stored, not computed by the database, so it changes only
                    // when code writes it.
                    b.Property<decimal>("RemainingAmount")
                        .HasColumnType("TEXT");

                    b.Property<bool>("Screenshot")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("TotalRub")
                        .HasColumnType("TEXT");

                    b.Property<string>("Type")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // UserId is int?, so a payment may have no user. It has no index or foreign
                    // key.
                    b.Property<int?>("UserId")
                        .HasColumnType("INTEGER");

                    b.HasKey("Id");

                    // The OrderId index is not unique, so an order can have many payments and
                    // fetching them by order avoids a full scan.
                    b.HasIndex("OrderId");

                    b.ToTable("OrderPayments");
                });

            // Order is the widest entity: address text, many money, rate and tax decimals, status
            // ints and timestamps. Apart from its primary key it declares no index, so filtering
            // by ClientId, status or dates scans the table.
            modelBuilder.Entity("JalneVik.Core.Models.Order", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("AdditionalCostCreditedRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("AdditionalCostRub")
                        .HasColumnType("TEXT");

                    // Every Address* string is nullable, so an order can be saved with no address
                    // at all.
                    b.Property<string>("AddressCity")
                        .HasColumnType("TEXT");

                    b.Property<string>("AddressComment")
                        .HasColumnType("TEXT");

                    b.Property<string>("AddressCpf")
                        .HasColumnType("TEXT");

                    b.Property<string>("AddressCpfFull")
                        .HasColumnType("TEXT");

                    b.Property<string>("AddressFio")
                        .HasColumnType("TEXT");

                    b.Property<string>("AddressHouse")
                        .HasColumnType("TEXT");

                    b.Property<string>("AddressLocationLink")
                        .HasColumnType("TEXT");

                    b.Property<string>("AddressPhone")
                        .HasColumnType("TEXT");

                    b.Property<string>("AddressPost")
                        .HasColumnType("TEXT");

                    b.Property<string>("AddressStreet")
                        .HasColumnType("TEXT");

                    // AddressValueBrl is a non-nullable decimal, so it stores 0 even when the
                    // address strings are NULL.
                    b.Property<decimal>("AddressValueBrl")
                        .HasColumnType("TEXT");

                    b.Property<string>("AddressYandexMap")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ApiCostRetroactiveAssignedUsd")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("AssignedRateForOrderCreatedBy")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("AssignedRateForOrderProcessedBy")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("BalanceCreditsEarnedRub")
                        .HasColumnType("TEXT");

                    // BuyRequestId is int?, so an order can exist without a buy request. No
                    // foreign key or index is declared for it.
                    b.Property<int?>("BuyRequestId")
                        .HasColumnType("INTEGER");

                    // CarrierId and ClientId are non-nullable ints, and every order stores a value
                    // for each, 0 if never set.
                    b.Property<int>("CarrierId")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ClientId")
                        .HasColumnType("INTEGER");

                    // Created is a DateTimeOffset and keeps its offset. DeliveryDate, Modified and
                    // the other DateTime columns store no offset, so comparing them with Created
                    // needs care over time zones.
                    b.Property<DateTimeOffset>("Created")
                        .HasColumnType("TEXT");

                    b.Property<int>("CreatedBy")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("CreditAdjustment")
                        .HasColumnType("INTEGER");

                    b.Property<string>("CreditAdjustmentReason")
                        .HasColumnType("TEXT");

                    b.Property<string>("CredosPackage")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("CurrencyChargesEarnedRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("DebitAmountRub")
                        .HasColumnType("TEXT");

                    // DeliveryDate is a non-nullable DateTime. If it is never set, it saves as
                    // DateTime.MinValue.
                    b.Property<DateTime>("DeliveryDate")
                        .HasColumnType("TEXT");

                    b.Property<string>("DeliveryNo")
                        .HasColumnType("TEXT");

                    b.Property<string>("DollarRateMethod")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ExchangeRateApiCostRateAppliedToOrder")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ExchangeRateCurrencyServiceChargeRateAppliedToOrder")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ExchangeRatesApiCostRateOurCosts")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ExchangeRatesCurrencyServiceChargeRate")
                        .HasColumnType("TEXT");

                    // The Expense* columns are nullable decimals, so each can be left unset apart
                    // from an explicit 0.
                    b.Property<decimal?>("ExpenseEatBrlRate")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ExpenseFreeShippingBrlRate")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ExpenseLocalBrlPerKg")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ExpenseMiscBrl")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ExpenseMiscPercentOfSale")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ExpenseRegisterBrl")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ExpenseShareCartaoRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ExpenseShareExpoFreteRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ExpenseShareExpoTaxRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ExpenseShareMovelogRmb")
                        .HasColumnType("TEXT");

                    // FinalCreditAppliedRub and the other non-nullable money columns on Order
                    // store 0 when code leaves them unset.
                    b.Property<decimal>("FinalCreditAppliedRub")
                        .HasColumnType("TEXT");

                    // FinishedDate is nullable, unlike DeliveryDate and Modified, which always
                    // hold a value.
                    b.Property<DateTime?>("FinishedDate")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("GoodsTotalBrl")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("GoodsTotalRub")
                        .HasColumnType("TEXT");

                    b.Property<bool>("HasManualItemOverride")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("IncludeServiceChargesInShippingCalculation")
                        .HasColumnType("INTEGER");

                    b.Property<int>("ItemsCount")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("ItemsTotalRub")
                        .HasColumnType("TEXT");

                    b.Property<int?>("KnownClientId")
                        .HasColumnType("INTEGER");

                    b.Property<DateTime?>("LastStatusChange")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("LocalDeliveryTotalRub")
                        .HasColumnType("TEXT");

                    // Modified is a plain DateTime, so it holds no offset, and ModifiedByUserId
                    // below is non-nullable.
                    b.Property<DateTime>("Modified")
                        .HasColumnType("TEXT");

                    b.Property<int>("ModifiedByUserId")
                        .HasColumnType("INTEGER");

                    b.Property<decimal?>("MonetaryValue")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("OnlineOperatorBalanceCreditRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("PaymentBalance")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ProfitTaxRate")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("PromotionApiCostDiscountRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("PromotionApiCostDiscountUsd")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("PromotionCurrencyServiceChargeDiscountRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("PromotionCurrencyServiceChargeDiscountUsd")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ProviderCostRetroactiveAssignedBrl")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ProviderCostRetroactiveAssignedUsd")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ReclaimedAmountRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("RefundedItemsLocalDeliveryRub")
                        .HasColumnType("TEXT");

                    b.Property<bool>("RefundOnly")
                        .HasColumnType("INTEGER");

                    b.Property<string>("RefundReason")
                        .HasColumnType("TEXT");

                    b.Property<string>("RefundReasonDetails")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("RefundTotalRub")
                        .HasColumnType("TEXT");

                    // ReminderUser is a nullable DateTime column despite its name, so it holds a
                    // timestamp, not a user id.
                    b.Property<DateTime?>("ReminderUser")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ResidualPurchasePaymentBalanceBrl")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("ResidualPurchaseProviderUsd")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("SaleDiscount")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("SystemBalance")
                        .HasColumnType("TEXT");

                    // SystemStatus is an int column. The mapping from numbers to statuses is not
                    // defined in this model.
                    b.Property<int>("SystemStatus")
                        .HasColumnType("INTEGER");

                    // Tags is a single nullable TEXT column. Any list structure inside it is up to
                    // the code that writes it.
                    b.Property<string>("Tags")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Tariffs1688TaxEarnedRub")
                        .HasColumnType("TEXT");

                    b.Property<string>("TaxDetail")
                        .HasColumnType("TEXT");

                    // TaxFee is a three-state bool?, so NULL has to be handled apart from false.
                    b.Property<bool?>("TaxFee")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("TaxLocalShippingRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TaxPercentagem")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TaxProductIcmsRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TaxProductPisCofinsRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TaxPurchaseServiceRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TaxPurchaseValueRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TaxRate1688")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TaxServiceFees1688")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TaxShippingPackagingTotal")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TaxTotalFees")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TotalbalanceDebitRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TotalCreditedRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TotalMarkupRmb")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TotalReclaimedFromRefundsRub")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("TotalRefundedRmb")
                        .HasColumnType("TEXT");

                    // Traveler is a non-nullable flag, while TravelerId is int?. The schema does
                    // not tie the two together.
                    b.Property<bool>("Traveler")
                        .HasColumnType("INTEGER");

                    b.Property<int?>("TravelerId")
                        .HasColumnType("INTEGER");

                    b.Property<decimal>("UnitForeignDeliveryCost")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("UnitForeignFreightAlibaba")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("UnitForeignFreightTaobao")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("UnitForeignFreightTmall")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("WeightKg")
                        .HasColumnType("TEXT");

                    // The generated Id is the only key and the only index on Orders.
                    b.HasKey("Id");

                    b.ToTable("Orders");
                });

            // Product caches scraped or entered product data: prices, units, weights and
            // dimensions, each often with a nullable override column. It declares no index beyond
            // its key.
            modelBuilder.Entity("JalneVik.Core.Models.Product", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    // AddedByClientId is a string column, while ClientId on Order is an int.
                    // Joining the two needs a conversion.
                    b.Property<string>("AddedByClientId")
                        .HasColumnType("TEXT");

                    b.Property<string>("AddedByName")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ApiCostOverride")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ApiMarkupOverride")
                        .HasColumnType("TEXT");

                    // CachedAt, CurrencyRatesSnapshotAt and RateTimestamp are non-nullable
                    // DateTimeOffsets, so each product always stores them.
                    b.Property<DateTimeOffset>("CachedAt")
                        .HasColumnType("TEXT");

                    // Ces is a non-nullable decimal paired with a nullable CesUnit string. A unit
                    // may be missing even when a value is present.
                    b.Property<decimal>("Ces")
                        .HasColumnType("TEXT");

                    b.Property<string>("CesUnit")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("CescOverride")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ConvertedLengthCm")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ConvertedSeqGram")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ConvertedSingleItemVolume")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ConvertedSingleItemWeight")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ConvertedUnitWeight")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("Cs1688")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset>("CurrencyRatesSnapshotAt")
                        .HasColumnType("TEXT");

                    // DeleteAt is a bool stored as INTEGER 0 or 1, not a timestamp column.
                    b.Property<bool>("DeleteAt")
                        .HasColumnType("INTEGER");

                    b.Property<decimal?>("DetailCost")
                        .HasColumnType("TEXT");

                    b.Property<string>("DetailRawPriceDisplay")
                        .HasColumnType("TEXT");

                    b.Property<string>("DetailUnitPriceDisplay")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("FirstMarkup")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("FirstPrice")
                        .HasColumnType("TEXT");

                    // FirstQuantityLabel is required, while SecondQuantityLabel below is nullable,
                    // so only the second quantity block can be left without a label.
                    b.Property<string>("FirstQuantityLabel")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<decimal>("FirstQuantityValue")
                        .HasColumnType("TEXT");

                    b.Property<string>("FirstUnitPriceDisplay")
                        .HasColumnType("TEXT");

                    b.Property<string>("HighestPriceUnit")
                        .HasColumnType("TEXT");

                    b.Property<string>("Images")
                        .HasColumnType("TEXT");

                    b.Property<bool>("IncludeServiceCharges")
                        .HasColumnType("INTEGER");

                    b.Property<DateTimeOffset?>("LastApiRefreshAt")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("Length")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("LengthOverride")
                        .HasColumnType("TEXT");

                    // LowestPriceUnit is a nullable decimal, while HighestPriceUnit above is a
                    // string. Their values are stored in different forms.
                    b.Property<decimal?>("LowestPriceUnit")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("MarkupOverride")
                        .HasColumnType("TEXT");

                    b.Property<int?>("MultipleFieldsAmount")
                        .HasColumnType("INTEGER");

                    // Name, OriginUrl, Reference, SkuId, Type and FirstQuantityLabel are the only
                    // required strings on Product.
                    b.Property<string>("Name")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("OriginUrl")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("OverridenCs")
                        .HasColumnType("TEXT");

                    b.Property<string>("OverridenCsUnit")
                        .HasColumnType("TEXT");

                    // Pp is a non-nullable decimal and stores 0 when unset.
                    b.Property<decimal>("Pp")
                        .HasColumnType("TEXT");

                    b.Property<bool>("ProfitMarkupEnabled")
                        .HasColumnType("INTEGER");

                    b.Property<decimal?>("ProfitMarkupPercentApplied")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ProfitMarkupPercentOverride")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ProfitMarkupRmbApplied")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ProfitMarkupRmbOverride")
                        .HasColumnType("TEXT");

                    // RateTimestamp is non-nullable, while RawDataExpiresAt is nullable, so a
                    // product can have no expiry for its raw data.
                    b.Property<DateTimeOffset>("RateTimestamp")
                        .HasColumnType("TEXT");

                    b.Property<DateTimeOffset?>("RawDataExpiresAt")
                        .HasColumnType("TEXT");

                    // RawDataPath is stored as a string only; the database does not check the file
                    // it names.
                    b.Property<string>("RawDataPath")
                        .HasColumnType("TEXT");

                    b.Property<string>("Reference")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<decimal>("SecondCost")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("SecondMarkup")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("SecondPrice")
                        .HasColumnType("TEXT");

                    b.Property<string>("SecondQuantityLabel")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("SecondQuantityValue")
                        .HasColumnType("TEXT");

                    b.Property<string>("SecondUnitPriceDisplay")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("SeqGram")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("SeqGramOverride")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("ShippingWeightOverrideGram")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("SingleItemVolume")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("SingleItemWeight")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("SingleItemWeightTotalOverride")
                        .HasColumnType("TEXT");

                    // SkuId is required but has no unique index, so two products can share a
                    // SkuId.
                    b.Property<string>("SkuId")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    // Source is a decimal here, unlike the int Source on BuyRequest.
                    b.Property<decimal>("Source")
                        .HasColumnType("TEXT");

                    b.Property<decimal>("SourceRmb")
                        .HasColumnType("TEXT");

                    b.Property<string>("Tutorial")
                        .HasColumnType("TEXT");

                    b.Property<string>("Type")
                        .IsRequired()
                        .HasColumnType("TEXT");

                    b.Property<string>("UnitType")
                        .HasColumnType("TEXT");

                    // UnitQuantity is a decimal here, while OrderItem.UnitQuantity is an int.
                    b.Property<decimal>("UnitQuantity")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("UnitWeight")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("UnitWeightOverride")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("VolumeWeightM3")
                        .HasColumnType("TEXT");

                    b.Property<decimal?>("VolumeWeightOverride")
                        .HasColumnType("TEXT");

                    // Like the other *Override weight and volume columns, this one is nullable, so
                    // NULL marks an unset override apart from 0.
                    b.Property<decimal?>("WeightConvertPurchaseOverride")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // Products has only its primary key; lookups by OriginUrl, SkuId or Reference
                    // scan the table.
                    b.ToTable("Products");
                });

            // UserProfile holds per-user role, language and notification preferences, with a
            // generated int key and no other index.
            modelBuilder.Entity("JalneVik.Core.Models.UserProfile", b =>
                {
                    b.Property<int>("Id")
                        .ValueGeneratedOnAdd()
                        .HasColumnType("INTEGER");

                    b.Property<string>("CredosProfile")
                        .HasColumnType("TEXT");

                    b.Property<string>("CredosRole")
                        .HasColumnType("TEXT");

                    // CredosUserId is int?, and HasCredosUser below is a separate non-nullable
                    // flag. The schema does not keep them consistent.
                    b.Property<int?>("CredosUserId")
                        .HasColumnType("INTEGER");

                    b.Property<string>("DefaultLanguage")
                        .HasColumnType("TEXT");

                    b.Property<bool>("HasCredosUser")
                        .HasColumnType("INTEGER");

                    // Mak is a nullable TEXT column.
                    b.Property<string>("Mak")
                        .HasColumnType("TEXT");

                    // The four NotifyVia* flags are independent non-nullable bools, so any
                    // combination, including none, can be stored.
                    b.Property<bool>("NotifyViaEmail")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("NotifyViaGui")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("NotifyViaHoox")
                        .HasColumnType("INTEGER");

                    b.Property<bool>("NotifyViaTelegram")
                        .HasColumnType("INTEGER");

                    // ReferenceId and Role are nullable strings with no unique index, so
                    // duplicates are allowed.
                    b.Property<string>("ReferenceId")
                        .HasColumnType("TEXT");

                    b.Property<string>("Role")
                        .HasColumnType("TEXT");

                    b.Property<string>("Url")
                        .HasColumnType("TEXT");

                    b.HasKey("Id");

                    // The table name is set explicitly, so raw SQL must use UserProfiles.
                    b.ToTable("UserProfiles");
                });
#pragma warning restore 612, 618
        }
    }
}
