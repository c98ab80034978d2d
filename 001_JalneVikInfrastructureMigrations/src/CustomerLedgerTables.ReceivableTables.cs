/*
 * Declares, through EF Core's EntityTypeBuilder, the columns, primary key, indexes and table name
 * of several entity types, one static method per type in this partial migration class. Each method
 * works only on the builder it receives and shares no state with the others. Each one declares its
 * properties first, then HasKey on an integer property generated on add, then any indexes, and
 * ends with ToTable. Nullable CLR types such as int?, DateTime?, double? and decimal? map to
 * columns that accept NULL; non-nullable value types and strings marked IsRequired map to NOT NULL
 * columns.
 */
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Metadata.Builders;
using Microsoft.EntityFrameworkCore.Migrations;
using JalneVik.Infrastructure.Data;

namespace JalneVik.Infrastructure.Migrations;

[DbContext(typeof(JalneVikDbContext))]
[Migration("20261206201742_CustomerLedger")]
public partial class CustomerLedgerTables : Migration
{
    /// <summary>
    /// Besides the key, two columns each get their own non-unique index, so a lookup on either
    /// column alone can use an index and repeated values are still accepted.
    /// </summary>
    static void BuildAr(EntityTypeBuilder b)
    {
        // HasKey below names the key by the same expression, so the two calls must be kept in step
        // or the key lands on a different property.
        b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
        b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
        // IsRequired makes this string column NOT NULL, so inserting a row with a null value here
        // fails at the database.
        b.Property<string>(lc.ol.cv()).IsRequired().HasColumnType(lc.ol.dP());
        b.HasKey(lc.ol.dM());
        b.HasIndex(lc.ol.eF());
        b.HasIndex(lc.ol.cv());
        b.ToTable(lc.ol.en());
    }
    /// <summary>
    /// No index beyond the primary key is declared, so queries that filter on other columns scan
    /// the table.
    /// </summary>
    static void BuildAcct(EntityTypeBuilder b)
    {
        b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
        b.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK());
        b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
        // Both double? columns are nullable, so an unset value is stored as NULL rather than 0.
        b.Property<double?>(lc.ol.fD()).HasColumnType(lc.ol.fd());
        b.Property<double?>(lc.ol.fE()).HasColumnType(lc.ol.fd());
        // IsRequired plus HasMaxLength(100) means a value of 101 characters or a null is rejected
        // when the row is written.
        b.Property<string>(lc.ol.cv()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
        b.HasKey(lc.ol.dM());
        b.ToTable(lc.ol.Ft());
    }
    /// <summary>
    /// Decimal columns here do not all share one column type expression, so the precision and
    /// storage may differ from column to column.
    /// </summary>
    static void BuildSaleInv(EntityTypeBuilder b)
    {
        b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        b.Property<bool>(lc.ol.Ej()).HasColumnType(lc.ol.dK());
        b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
        // This nullable int column is also indexed below; rows with NULL here still go into that
        // index.
        b.Property<int?>(lc.ol.cx()).HasColumnType(lc.ol.dK());
        b.Property<DateTime>(lc.ol.DG()).HasColumnType(lc.ol.dP());
        b.Property<DateTime?>(lc.ol.ej()).HasColumnType(lc.ol.dP());
        b.Property<string>(lc.ol.eK()).HasColumnType(lc.ol.dP());
        b.Property<decimal>(lc.ol.hx()).HasColumnType(lc.ol.dS());
        b.Property<decimal>(lc.ol.hY()).HasColumnType(lc.ol.hg());
        b.Property<int>(lc.ol.dp()).HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.FH()).HasColumnType(lc.ol.dP());
        b.Property<string>(lc.ol.Fh()).HasColumnType(lc.ol.dP());
        b.Property<decimal>(lc.ol.FK()).HasColumnType(lc.ol.dP());
        b.Property<int?>(lc.ol.Fk()).HasColumnType(lc.ol.dK());
        // Required and covered by the unique index below, so each row needs a distinct non-null
        // value: a second row reusing a value already stored fails the insert.
        b.Property<string>(lc.ol.DH()).IsRequired().HasColumnType(lc.ol.dP());
        b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
        b.Property<bool>(lc.ol.hy()).HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.dy()).HasColumnType(lc.ol.dP());
        b.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
        b.Property<int?>(lc.ol.Dr()).HasColumnType(lc.ol.dK());
        b.Property<string>(lc.ol.FI()).HasColumnType(lc.ol.dP());
        b.Property<decimal>(lc.ol.ds()).HasColumnType(lc.ol.dS());
        b.Property<int>(lc.ol.EK()).HasColumnType(lc.ol.dK());
        b.Property<int>(lc.ol.hZ()).HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.gW()).HasColumnType(lc.ol.dS());
        b.Property<int>(lc.ol.DI()).HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.hz()).HasColumnType(lc.ol.dS());
        b.Property<string>(lc.ol.Fi()).HasColumnType(lc.ol.dP());
        b.Property<decimal>(lc.ol.IA()).HasColumnType(lc.ol.dS());
        b.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
        b.HasKey(lc.ol.dM());
        b.HasIndex(lc.ol.cx());
        b.HasIndex(lc.ol.DG());
        // Only this index is unique; the other four indexes on this table allow duplicates and
        // exist for lookups.
        b.HasIndex(lc.ol.DH()).IsUnique();
        b.HasIndex(lc.ol.DI());
        b.HasIndex(lc.ol.cu());
        b.ToTable(lc.ol.cP());
    }
    /// <summary>
    /// The integer column indexed here is also indexed in several other builders under the same
    /// name expression, so lookups by it can use an index in each of those tables.
    /// </summary>
    static void BuildCustBal(EntityTypeBuilder b)
    {
        b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dP());
        b.Property<int?>(lc.ol.iY()).HasColumnType(lc.ol.dK());
        b.Property<int>(lc.ol.cy()).HasColumnType(lc.ol.dK());
        // A string column limited to 100 characters and NOT NULL; unlike the table's decimal
        // columns, it cannot be left empty by passing null.
        b.Property<string>(lc.ol.Ij()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
        b.Property<decimal>(lc.ol.gt()).HasColumnType(lc.ol.dP());
        b.HasKey(lc.ol.dM());
        b.HasIndex(lc.ol.cy());
        b.ToTable(lc.ol.FM());
    }
    /// <summary>
    /// The widest builder in the class, with five single-column indexes; three of them cover
    /// nullable int columns, which still index rows holding NULL.
    /// </summary>
    static void BuildAccRec(EntityTypeBuilder b)
    {
        b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        // With ValueGeneratedOnAdd and HasDefaultValue, an insert that leaves this property at
        // null omits the column, so the database default fills it and the column stays NOT NULL.
        b.Property<string>(lc.ol.ee()).IsRequired().ValueGeneratedOnAdd().HasColumnType(lc.ol.dP()).HasDefaultValue(lc.ol.eJ());
        b.Property<decimal>(lc.ol.ES()).HasColumnType(lc.ol.dP());
        b.Property<decimal>(lc.ol.dZ()).HasColumnType(lc.ol.dP());
        b.Property<decimal>(lc.ol.dQ()).HasColumnType(lc.ol.dP());
        b.Property<int>(lc.ol.cy()).HasColumnType(lc.ol.dK());
        b.Property<bool>(lc.ol.ge()).HasColumnType(lc.ol.dK());
        b.Property<string>(lc.ol.fc()).HasColumnType(lc.ol.dP());
        b.Property<string>(lc.ol.FJ()).HasColumnType(lc.ol.dP());
        b.Property<decimal>(lc.ol.fb()).HasColumnType(lc.ol.dP());
        b.Property<decimal>(lc.ol.fa()).HasColumnType(lc.ol.dP());
        b.Property<string>(lc.ol.FI()).HasColumnType(lc.ol.dP());
        b.Property<decimal>(lc.ol.dR()).HasColumnType(lc.ol.dP());
        b.Property<int>(lc.ol.Ia()).HasColumnType(lc.ol.dK());
        b.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
        // Both this string and the one further down are required, while the other strings in this
        // table accept NULL.
        b.Property<string>(lc.ol.IB()).IsRequired().HasColumnType(lc.ol.dP());
        b.Property<int?>(lc.ol.Dc()).HasColumnType(lc.ol.dK());
        b.Property<int?>(lc.ol.fM()).HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());
        b.Property<int?>(lc.ol.gP()).HasColumnType(lc.ol.dK());
        b.Property<int?>(lc.ol.gp()).HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.IA()).HasColumnType(lc.ol.dS());
        b.Property<string>(lc.ol.Es()).IsRequired().HasColumnType(lc.ol.dP());
        b.Property<decimal>(lc.ol.gO()).HasColumnType(lc.ol.dS());
        b.Property<int>(lc.ol.dk()).HasColumnType(lc.ol.dK());
        b.Property<string>(lc.ol.fm()).HasColumnType(lc.ol.dP());
        b.Property<string>(lc.ol.fN()).HasColumnType(lc.ol.dP());
        // The key is declared after every property, because it names a property set up above.
        b.HasKey(lc.ol.dM());
        b.HasIndex(lc.ol.cy());
        b.HasIndex(lc.ol.Db());
        b.HasIndex(lc.ol.Dc());
        b.HasIndex(lc.ol.fM());
        b.HasIndex(lc.ol.gP());
        b.ToTable(lc.ol.cr());
    }
    /// <summary>
    /// Three separate single-column indexes, not one composite index, so a filter on any one of
    /// these columns can use its own index.
    /// </summary>
    static void BuildArTx(EntityTypeBuilder b)
    {
        b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
        b.Property<int>(lc.ol.cy()).HasColumnType(lc.ol.dK());
        b.Property<int>(lc.ol.DE()).HasColumnType(lc.ol.dK());
        // Unlike the same-named non-nullable decimal in the customer balance builder, this one is
        // decimal? and may hold NULL.
        b.Property<decimal?>(lc.ol.gt()).HasColumnType(lc.ol.dP());
        b.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());
        b.Property<string>(lc.ol.IC()).HasColumnType(lc.ol.dP());
        b.Property<DateTime>(lc.ol.Ic()).HasColumnType(lc.ol.dP());
        b.Property<int>(lc.ol.cu()).HasColumnType(lc.ol.dK());
        b.HasKey(lc.ol.dM());
        b.HasIndex(lc.ol.cy());
        b.HasIndex(lc.ol.DE());
        b.HasIndex(lc.ol.cu());
        b.ToTable(lc.ol.cs());
    }
    /// <summary>
    /// No secondary index is declared, so only the key speeds up lookups on this table.
    /// </summary>
    static void BuildAcSc(EntityTypeBuilder b)
    {
        b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.fB()).HasColumnType(lc.ol.dP());
        b.Property<DateTime>(lc.ol.Hl()).HasColumnType(lc.ol.dP());
        b.Property<int>(lc.ol.DU()).HasColumnType(lc.ol.dK());
        b.Property<bool>(lc.ol.Ja()).HasColumnType(lc.ol.dK());
        b.Property<bool>(lc.ol.DL()).HasColumnType(lc.ol.dK());
        b.Property<bool>(lc.ol.eF()).HasColumnType(lc.ol.dK());
        // HasPrecision(18, 2) allows 18 digits with 2 after the decimal point, for example
        // 1234567890123456.78, and an explicit column type is set as well.
        b.Property<decimal>(lc.ol.Ji()).HasPrecision(18, 2).HasColumnType(lc.ol.dP());
        b.Property<string>(lc.ol.JJ()).IsRequired().HasMaxLength(100).HasColumnType(lc.ol.dP());
        b.HasKey(lc.ol.dM());
        b.ToTable(lc.ol.Fx());
    }
    /// <summary>
    /// A table of integer pairs whose only extra column is a bool.
    /// </summary>
    static void BuildLink(EntityTypeBuilder b)
    {
        b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        b.Property<int>(lc.ol.eP()).HasColumnType(lc.ol.dK());
        b.Property<bool>(lc.ol.Jc()).HasColumnType(lc.ol.dK());
        b.Property<int>(lc.ol.FZ()).HasColumnType(lc.ol.dK());
        b.HasKey(lc.ol.dM());
        // The composite unique index makes each pair unique while each column alone may repeat:
        // rows (1, 5) and (1, 6) are both accepted, but a second (1, 5) is rejected; listing FZ
        // first lets queries on FZ alone use this index.
        b.HasIndex(lc.ol.FZ(), lc.ol.eP()).IsUnique();
        b.ToTable(lc.ol.FY());
    }
    /// <summary>
    /// The string column indexed below is capped at 16 characters and required, which keeps the
    /// composite index keys short.
    /// </summary>
    static void BuildCodeLog(EntityTypeBuilder b)
    {
        b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.Im()).HasColumnType(lc.ol.dS());
        b.Property<decimal>(lc.ol.Kb()).HasColumnType(lc.ol.dS());
        b.Property<int>(lc.ol.KC()).HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.Kc()).HasColumnType(lc.ol.dS());
        b.Property<int>(lc.ol.gZ()).HasColumnType(lc.ol.dK());
        b.Property<string>(lc.ol.KD()).IsRequired().HasColumnType(lc.ol.dP());
        b.Property<string>(lc.ol.gy()).IsRequired().HasMaxLength(16).HasColumnType(lc.ol.dP());
        b.Property<DateTime>(lc.ol.Kd()).HasColumnType(lc.ol.dP());
        b.HasKey(lc.ol.dM());
        // A non-unique composite index in the order (string, int), so lookups by the string alone
        // or by both columns can use it, while lookups by the int alone cannot use it as a leading
        // key.
        b.HasIndex(lc.ol.gy(), lc.ol.gZ());
        b.ToTable(lc.ol.gX());
    }
    /// <summary>
    /// Both integer columns are non-nullable and indexed, so every row must carry a value for each,
    /// with no NULL allowed.
    /// </summary>
    static void BuildAllocation(EntityTypeBuilder b)
    {
        b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        b.Property<int>(lc.ol.cx()).HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.iA()).HasColumnType(lc.ol.dP());
        b.Property<int>(lc.ol.ia()).HasColumnType(lc.ol.dK());
        b.Property<int>(lc.ol.cy()).HasColumnType(lc.ol.dK());
        b.Property<DateTime>(lc.ol.iB()).HasColumnType(lc.ol.dP());
        b.HasKey(lc.ol.dM());
        b.HasIndex(lc.ol.cx());
        b.HasIndex(lc.ol.cy());
        b.ToTable(lc.ol.dv());
    }
    /// <summary>
    /// Two bool columns and a DateTime, all non-nullable, and no index other than the primary key.
    /// </summary>
    static void BuildFlagged(EntityTypeBuilder b)
    {
        b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.hx()).HasColumnType(lc.ol.dP());
        b.Property<decimal>(lc.ol.hY()).HasColumnType(lc.ol.dP());
        b.Property<bool>(lc.ol.ib()).HasColumnType(lc.ol.dK());
        b.Property<bool>(lc.ol.iC()).HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.ic()).HasColumnType(lc.ol.dP());
        b.Property<int>(lc.ol.iD()).HasColumnType(lc.ol.dK());
        b.Property<DateTime>(lc.ol.hw()).HasColumnType(lc.ol.dP());
        b.HasKey(lc.ol.dM());
        b.ToTable(lc.ol.dW());
    }
    /// <summary>
    /// The DateTime and integer columns each have their own index, so per-date and per-id queries
    /// are covered separately.
    /// </summary>
    static void BuildDaily(EntityTypeBuilder b)
    {
        b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.ik()).HasColumnType(lc.ol.dS());
        b.Property<DateTime>(lc.ol.ct()).HasColumnType(lc.ol.dP());
        b.Property<int>(lc.ol.Db()).HasColumnType(lc.ol.dK());
        b.Property<decimal>(lc.ol.iL()).HasColumnType(lc.ol.dS());
        b.HasKey(lc.ol.dM());
        b.HasIndex(lc.ol.ct());
        b.HasIndex(lc.ol.Db());
        b.ToTable(lc.ol.EW());
    }
    /// <summary>
    /// The smallest builder: an integer value and a DateTime, with the DateTime indexed so that
    /// range queries on it can seek instead of scanning.
    /// </summary>
    static void BuildStamp(EntityTypeBuilder b)
    {
        b.Property<int>(lc.ol.dM()).ValueGeneratedOnAdd().HasColumnType(lc.ol.dK());
        b.Property<int>(lc.ol.Jd()).HasColumnType(lc.ol.dK());
        b.Property<DateTime>(lc.ol.Fs()).HasColumnType(lc.ol.dP());
        b.HasKey(lc.ol.dM());
        b.HasIndex(lc.ol.Fs());
        b.ToTable(lc.ol.Fr());
    }
}
