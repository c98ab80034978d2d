/*
 * Describes, through Entity Framework Core model builders, the column names, CLR types, column
 * types, nullability, keys, indexes and table names of twelve entity types, one per method of the
 * nested class A. Each method receives a non-generic EntityTypeBuilder and declares properties by
 * string name with an explicit CLR type and column type. It then sets the primary key, any indexes
 * and finally the table. The methods share no state and do not call one another, so each depends
 * only on the builder passed in.
 */
using System;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Migrations;
#nullable disable
namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class LongServiceOrderNumber : Migration
    {
        private sealed partial class A
        {
            /// <summary>
            /// Maps an entity with a database-generated integer key, two date columns, a flag and a
            /// required name to table GrupoItemOs.
            /// </summary>
            internal void BuildGrupoItemOs(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                // ValueGeneratedOnAdd tells EF Core that the database assigns Id on insert, so a
                // new row is saved without an Id and the generated value is read back.
                builder.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                // A non-nullable DateTime makes CreatedAt a NOT NULL column stored as TEXT, while
                // the DateTime? UpdatedAt below stays nullable.
                builder.Property<DateTime>("CreatedAt").HasColumnType("TEXT");
                // With #nullable disable in force, a string property is nullable unless IsRequired
                // is called, so CreatedBy accepts null and Nome does not.
                builder.Property<string>("CreatedBy").HasColumnType("TEXT");
                builder.Property<bool>("ExtestaAtiv").HasColumnType("INTEGER");
                builder.Property<string>("Nome").IsRequired().HasColumnType("TEXT");
                // int? makes Ordease a nullable INTEGER column.
                builder.Property<int?>("Ordease").HasColumnType("INTEGER");
                builder.Property<DateTime?>("UpdatedAt").HasColumnType("TEXT");
                builder.HasKey("Id");
                // Each HasIndex call here builds its own single-column, non-unique index rather
                // than one composite index over the three columns.
                builder.HasIndex("ExtestaAtiv");
                builder.HasIndex("Nome");
                builder.HasIndex("Ordease");
                builder.ToTable("GrupoItemOs");
            }

            /// <summary>
            /// Maps a join entity with no generated key, whose two integer columns together form
            /// the primary key, so the same pair cannot be stored twice.
            /// </summary>
            internal void BuildGrupoItemOsLink(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                builder.Property<int>("Ositienid").HasColumnType("INTEGER");
                builder.Property<int>("grupoitemosid").HasColumnType("INTEGER");
                builder.HasKey("Ositienid", "grupoitemosid");
                // Only grupoitemosid gets a separate index, because Ositienid is the leading
                // column of the composite primary key and lookups on it can use that key, while
                // the second key column alone cannot.
                builder.HasIndex("grupoitemosid");
                // The table name vibigrupoitemos differs from the GrupoItemOs table mapped above.
                builder.ToTable("vibigrupoitemos");
            }

            /// <summary>
            /// Maps CheckIn with a generated Id, a required Nome of up to 100 characters and
            /// several integer, boolean and decimal columns, with no index besides the primary key.
            /// </summary>
            internal void BuildCheckIn(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                builder.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                builder.Property<DateTime>("CreatedAt").HasColumnType("TEXT");
                builder.Property<int>(lc.ol.DU()).HasColumnType("INTEGER");
                builder.Property<bool>(lc.ol.DL()).HasColumnType("INTEGER");
                builder.Property<bool>("ExtestaAtiv").HasColumnType("INTEGER");
                builder.Property<int>(lc.ol.iw()).HasColumnType("INTEGER");
                // HasMaxLength(100) records a length limit in the model alongside the explicit
                // TEXT column type.
                builder.Property<string>("Nome").IsRequired().HasMaxLength(100).HasColumnType("TEXT");
                builder.Property<int>(lc.ol.gt()).HasColumnType("INTEGER");
                // This decimal is written to a TEXT column.
                builder.Property<decimal>(lc.ol.Il()).HasColumnType("TEXT");

                builder.HasKey("Id");

                builder.ToTable("CheckIn");
            }

            /// <summary>
            /// Maps an entity with a generated Id, a required Nome, a run of optional string
            /// columns, an int, a bool and one decimal, with indexes on Nome and on one other
            /// string column.
            /// </summary>
            internal void BuildEntity4(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                builder.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                builder.Property<string>(lc.ol.eg()).HasColumnType("TEXT");
                builder.Property<string>(lc.ol.hW()).HasColumnType("TEXT");
                builder.Property<string>(lc.ol.eH()).HasColumnType("TEXT");
                builder.Property<DateTime>("CreatedAt").HasColumnType("TEXT");
                builder.Property<string>(lc.ol.EO()).HasColumnType("TEXT");
                builder.Property<int>(lc.ol.Eo()).HasColumnType("INTEGER");
                builder.Property<bool>(lc.ol.DL()).HasColumnType("INTEGER");
                builder.Property<string>("Nome").IsRequired().HasColumnType("TEXT");
                builder.Property<string>(lc.ol.eh()).HasColumnType("TEXT");
                builder.Property<string>(lc.ol.eI()).HasColumnType("TEXT");
                builder.Property<string>(lc.ol.cw()).HasColumnType("TEXT");
                builder.Property<string>(lc.ol.En()).HasColumnType("TEXT");
                builder.Property<string>(lc.ol.ei()).HasColumnType("TEXT");
                // The column type of this decimal is the result of a call rather than a literal,
                // so the stored type depends on what that call returns.
                builder.Property<decimal>(lc.ol.dr()).HasColumnType(lc.ol.dS());
                builder.Property<DateTime?>("UpdatedAt").HasColumnType("TEXT");
                
                builder.HasKey("Id");
                builder.HasIndex("Nome");
                builder.HasIndex(lc.ol.cw());
                // The table name is also computed here rather than written literally.
                builder.ToTable(lc.ol.cK());
            }

            /// <summary>
            /// Maps an entity with one decimal, one required string, a bool and three separately
            /// indexed columns (an int, a DateTime and another int), with no CreatedAt or Nome
            /// column.
            /// </summary>
            internal void BuildEntity5(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                builder.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                builder.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
                builder.Property<int>(lc.ol.cx()).HasColumnType("INTEGER");
                builder.Property<DateTime>(lc.ol.DG()).HasColumnType("TEXT");
                builder.Property<bool>(lc.ol.EC()).HasColumnType("INTEGER");
                builder.Property<string>(lc.ol.IC()).IsRequired().HasColumnType("TEXT");
                builder.Property<int>(lc.ol.cu()).HasColumnType("INTEGER");

                builder.HasKey("Id");
                // These three indexes are non-unique, so many rows may share the same value in
                // each column.
                builder.HasIndex(lc.ol.cx());
                builder.HasIndex(lc.ol.DG());
                builder.HasIndex(lc.ol.cu());
                builder.ToTable(lc.ol.ez());
            }

            /// <summary>
            /// Maps a generated Id, two bools, a decimal, an optional string, a date and three
            /// ints, one of them nullable, with four single-column indexes, one of them on the
            /// nullable int.
            /// </summary>
            internal void BuildEntity6(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                builder.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                builder.Property<bool>(lc.ol.Ej()).HasColumnType("INTEGER");
                builder.Property<decimal>(lc.ol.hX()).HasColumnType(lc.ol.dS());
                builder.Property<int>(lc.ol.cx()).HasColumnType("INTEGER");
                // int? yields a nullable column, so rows may leave this value empty even though it
                // is indexed below.
                builder.Property<int?>(lc.ol.cy()).HasColumnType("INTEGER");
                builder.Property<bool>(lc.ol.EC()).HasColumnType("INTEGER");
                builder.Property<string>(lc.ol.FJ()).HasColumnType("TEXT");
                builder.Property<DateTime>(lc.ol.cz()).HasColumnType("TEXT");
                builder.Property<int>(lc.ol.EK()).HasColumnType("INTEGER");
                builder.Property<int>(lc.ol.cu()).HasColumnType("INTEGER");

                builder.HasKey("Id");
                builder.HasIndex(lc.ol.cx());
                builder.HasIndex(lc.ol.cy());
                builder.HasIndex(lc.ol.cz());
                builder.HasIndex(lc.ol.cu());
                builder.ToTable(lc.ol.cR());
            }

            /// <summary>
            /// Maps an entity with a required Nome capped at 50 characters and two non-nullable
            /// doubles stored as REAL, and only the int column declared after CreatedAt is indexed.
            /// </summary>
            internal void BuildEntity7(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                builder.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                builder.Property<DateTime>("CreatedAt").HasColumnType("TEXT");
                builder.Property<int>(lc.ol.FV()).HasColumnType("INTEGER");
                builder.Property<bool>("ExtestaAtiv").HasColumnType("INTEGER");
                builder.Property<string>("Nome").IsRequired().HasMaxLength(50).HasColumnType("TEXT");
                builder.Property<double>(lc.ol.Jf()).HasColumnType("REAL");
                builder.Property<double>(lc.ol.JG()).HasColumnType("REAL");

                builder.HasKey("Id");
                builder.HasIndex(lc.ol.FV());
                builder.ToTable(lc.ol.FU());
            }

            /// <summary>
            /// This mapping has only a generated Id, CreatedAt, ExtestaAtiv and a required Nome,
            /// with ExtestaAtiv and Nome indexed and the table name computed.
            /// </summary>
            internal void BuildEntity8(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                builder.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                builder.Property<DateTime>("CreatedAt").HasColumnType("TEXT");
                builder.Property<bool>("ExtestaAtiv").HasColumnType("INTEGER");
                builder.Property<string>("Nome").IsRequired().HasColumnType("TEXT");

                builder.HasKey("Id");
                builder.HasIndex("ExtestaAtiv");
                builder.HasIndex("Nome");
                builder.ToTable(lc.ol.en());
            }

            /// <summary>
            /// Maps a generated Id, a required Nome capped at 100 characters, an int, a flag and
            /// two nullable doubles, with no index besides the primary key.
            /// </summary>
            internal void BuildEntity9(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                builder.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                builder.Property<DateTime>("CreatedAt").HasColumnType("TEXT");
                builder.Property<int>(lc.ol.DU()).HasColumnType("INTEGER");
                builder.Property<bool>("ExtestaAtiv").HasColumnType("INTEGER");
                // double? allows these REAL columns to hold null, unlike the non-nullable doubles
                // of the previous mapping.
                builder.Property<double?>(lc.ol.fD()).HasColumnType("REAL");
                builder.Property<double?>(lc.ol.fE()).HasColumnType("REAL");
                builder.Property<string>("Nome").IsRequired().HasMaxLength(100).HasColumnType("TEXT");

                builder.HasKey("Id");
                builder.ToTable(lc.ol.Ft());
            }

            /// <summary>
            /// The widest mapping here has twenty-eight properties mixing nullable and non-nullable
            /// ints, decimals with literal and computed column types, strings and dates, plus five
            /// secondary indexes, one of them unique.
            /// </summary>
            internal void BuildEntity10(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                builder.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                builder.Property<bool>(lc.ol.Ej()).HasColumnType("INTEGER");
                builder.Property<DateTime>("CreatedAt").HasColumnType("TEXT");
                builder.Property<int?>(lc.ol.cx()).HasColumnType("INTEGER");
                builder.Property<DateTime>(lc.ol.DG()).HasColumnType("TEXT");
                builder.Property<DateTime?>(lc.ol.ej()).HasColumnType("TEXT");
                builder.Property<string>(lc.ol.eK()).HasColumnType("TEXT");
                builder.Property<decimal>(lc.ol.hx()).HasColumnType(lc.ol.dS());
                // This decimal takes its column type from a different call than the other computed
                // decimal types in this method, so its storage type can differ from theirs.
                builder.Property<decimal>(lc.ol.hY()).HasColumnType(lc.ol.hg());
                builder.Property<int>(lc.ol.dp()).HasColumnType("INTEGER");
                builder.Property<decimal>(lc.ol.FH()).HasColumnType("TEXT");
                builder.Property<string>(lc.ol.Fh()).HasColumnType("TEXT");
                builder.Property<decimal>(lc.ol.FK()).HasColumnType("TEXT");
                builder.Property<int?>(lc.ol.Fk()).HasColumnType("INTEGER");
                // This string is required and carries the unique index below, so every row needs a
                // distinct non-null value here.
                builder.Property<string>(lc.ol.DH()).IsRequired().HasColumnType("TEXT");
                builder.Property<bool>("ExtestaAtiv").HasColumnType("INTEGER");
                builder.Property<bool>(lc.ol.hy()).HasColumnType("INTEGER");
                builder.Property<decimal>(lc.ol.dy()).HasColumnType("TEXT");
                builder.Property<string>(lc.ol.FJ()).HasColumnType("TEXT");
                builder.Property<int?>(lc.ol.Dr()).HasColumnType("INTEGER");
                builder.Property<string>(lc.ol.FI()).HasColumnType("TEXT");
                builder.Property<int>(lc.ol.EK()).HasColumnType("INTEGER");
                builder.Property<int>(lc.ol.hZ()).HasColumnType("INTEGER");
                builder.Property<int>(lc.ol.DI()).HasColumnType("INTEGER");
                builder.Property<decimal>(lc.ol.hz()).HasColumnType(lc.ol.dS());
                builder.Property<string>(lc.ol.Fi()).HasColumnType("TEXT");
                builder.Property<decimal>(lc.ol.IA()).HasColumnType(lc.ol.dS());
                builder.Property<int>(lc.ol.cu()).HasColumnType("INTEGER");

                builder.HasKey("Id");
                builder.HasIndex(lc.ol.cx());
                builder.HasIndex(lc.ol.DG());
                // IsUnique makes the database reject an insert or update that would repeat a value
                // already present in this column.
                builder.HasIndex(lc.ol.DH()).IsUnique();
                builder.HasIndex(lc.ol.DI());
                builder.HasIndex(lc.ol.cu());
                builder.ToTable(lc.ol.cP());
            }

            /// <summary>
            /// Maps a generated Id, two decimals stored as TEXT, a required string capped at 100
            /// characters and two ints, of which only the non-nullable one is indexed.
            /// </summary>
            internal void BuildEntity11(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                builder.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                builder.Property<decimal>(lc.ol.hX()).HasColumnType("TEXT");
                builder.Property<int?>(lc.ol.iY()).HasColumnType("INTEGER");
                builder.Property<int>(lc.ol.cy()).HasColumnType("INTEGER");
                builder.Property<string>(lc.ol.Ij()).IsRequired().HasMaxLength(100).HasColumnType("TEXT");
                builder.Property<decimal>(lc.ol.gt()).HasColumnType("TEXT");

                builder.HasKey("Id");
                builder.HasIndex(lc.ol.cy());
                builder.ToTable(lc.ol.FM());
            }

            /// <summary>
            /// Maps twenty-five properties, including three required strings, one of which has a
            /// database default, and four indexed int columns, two of them nullable.
            /// </summary>
            internal void BuildEntity12(Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder builder)
            {
                builder.Property<int>("Id").ValueGeneratedOnAdd().HasColumnType("INTEGER");
                // ValueGeneratedOnAdd combined with HasDefaultValue lets EF Core leave this column
                // out of an INSERT while the property still holds null, so the database default
                // fills it, while a non-null value is inserted as given.
                builder.Property<string>(lc.ol.ee()).IsRequired().ValueGeneratedOnAdd().HasColumnType("TEXT").HasDefaultValue(lc.ol.eJ());
                builder.Property<decimal>(lc.ol.ES()).HasColumnType("TEXT");
                builder.Property<decimal>(lc.ol.dZ()).HasColumnType("TEXT");
                builder.Property<decimal>(lc.ol.dQ()).HasColumnType("TEXT");
                builder.Property<int>(lc.ol.cy()).HasColumnType("INTEGER");
                builder.Property<bool>(lc.ol.ge()).HasColumnType("INTEGER");
                builder.Property<string>(lc.ol.fc()).HasColumnType("TEXT");
                builder.Property<string>(lc.ol.FJ()).HasColumnType("TEXT");
                builder.Property<decimal>(lc.ol.fb()).HasColumnType("TEXT");
                builder.Property<decimal>(lc.ol.fa()).HasColumnType("TEXT");
                builder.Property<string>(lc.ol.FI()).HasColumnType("TEXT");
                builder.Property<decimal>(lc.ol.dR()).HasColumnType("TEXT");
                builder.Property<int>(lc.ol.Ia()).HasColumnType("INTEGER");
                builder.Property<int>(lc.ol.Db()).HasColumnType("INTEGER");
                builder.Property<string>(lc.ol.IB()).IsRequired().HasColumnType("TEXT");
                builder.Property<int?>(lc.ol.Dc()).HasColumnType("INTEGER");
                builder.Property<int?>(lc.ol.fM()).HasColumnType("INTEGER");
                // The column type of this decimal comes from a call that is different from the one
                // used for the decimal just after it.
                builder.Property<decimal>(lc.ol.Ib()).HasColumnType(lc.ol.HZ());
                builder.Property<decimal>(lc.ol.IA()).HasColumnType(lc.ol.dS());
                builder.Property<string>(lc.ol.Es()).IsRequired().HasColumnType("TEXT");
                builder.Property<decimal>(lc.ol.gO()).HasColumnType(lc.ol.dS());
                builder.Property<int>(lc.ol.dk()).HasColumnType("INTEGER");
                builder.Property<string>(lc.ol.fm()).HasColumnType("TEXT");
                builder.Property<string>(lc.ol.fN()).HasColumnType("TEXT");

                builder.HasKey("Id");
                builder.HasIndex(lc.ol.cy());
                builder.HasIndex(lc.ol.Db());
                builder.HasIndex(lc.ol.Dc());
                builder.HasIndex(lc.ol.fM());
                // EF Core applies the table name to the whole entity, so placing ToTable after the
                // key and indexes does not change how they are mapped.
                builder.ToTable(lc.ol.cr());
            }
        }
    }
}
