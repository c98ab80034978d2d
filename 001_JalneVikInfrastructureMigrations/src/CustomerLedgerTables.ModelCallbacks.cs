/*
 * Configures EF Core entity builders for ten tables, with one ConfigureEntityNN method per table.
 * Each method receives a non-generic EntityTypeBuilder and declares properties by the name strings
 * that MigrationStrings returns, each with a CLR type and a store-type string. It then sets
 * IdColumn() as the key, adds indexes and maps the entity to the name from the matching TableNN()
 * helper. The methods share no state: they only read static MigrationStrings helpers and write
 * into the builder they are given, so none depends on another having run. Column names recur
 * across tables, but each builder keeps its own type, nullability and length for them.
 */
using System;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    /// <inheritdoc />
    public partial class CustomerLedgerTables : Migration
    {
        private sealed partial class ModelCallbacks
        {
            /// <summary>
            /// Maps Table01(), which has an int key, one decimal, one DateTime, one required int,
            /// four optional ints and one bool. Each of the int-valued columns Column03() to
            /// Column07() gets its own non-unique index. Because Column03(), Column05(), Column06()
            /// and Column07() are typed Nullable&lt;int&gt;, EF Core treats them as optional and a
            /// row may leave them empty. Column04() is a plain int and so is always required.
            /// </summary>
            internal void ConfigureEntity01(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
            {
                // ValueGeneratedOnAdd means that when an entity is added with the int default of
                // 0, EF Core leaves the key for the database to generate. A non-zero value set by
                // the caller is sent as given. Every method in this class opens with this same
                // line, and each later HasKey names this column.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.IdColumn()).ValueGeneratedOnAdd(), MigrationStrings.IntegerType());
                // Column01() is a non-null decimal whose store string comes from DecimalType().
                // Other tables pick among DecimalType(), DecimalType2(), DecimalType3() and
                // TextType() column by column, not by CLR type.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column01()), MigrationStrings.DecimalType());
                // The DateTime property is given the TextType() store string rather than a
                // separate date helper. Column02() is configured the same way in Table03(),
                // Table04(), Table05(), Table08() and Table09().
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.DateTime>(entity.Property<global::System.DateTime>(MigrationStrings.Column02()), MigrationStrings.TextType());
                // Nullable<int> lets EF Core allow null here; a non-nullable int such as
                // Column04() on the next line is required without any IsRequired call.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<int>>(entity.Property<global::System.Nullable<int>>(MigrationStrings.Column03()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.Column04()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<int>>(entity.Property<global::System.Nullable<int>>(MigrationStrings.Column05()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<int>>(entity.Property<global::System.Nullable<int>>(MigrationStrings.Column06()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<int>>(entity.Property<global::System.Nullable<int>>(MigrationStrings.Column07()), MigrationStrings.IntegerType());
                // The bool uses IntegerType(), the same store string as the int columns. Every
                // bool property in this class is mapped this way.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column08()), MigrationStrings.IntegerType());
                // The key is declared after the properties, so it names an IdColumn() that is
                // already typed and marked for generation above. The array form would accept more
                // names for a composite key, but every table here keys on IdColumn() alone.
                entity.HasKey(new[] { MigrationStrings.IdColumn() });
                // Each column gets its own index instead of one composite index. A filter on any
                // single one of Column03() to Column07() can then use an index of its own, whereas
                // a composite index mainly serves queries that include its leading column. None of
                // these indexes is unique, so duplicate values are allowed.
                entity.HasIndex(new[] { MigrationStrings.Column03() });
                entity.HasIndex(new[] { MigrationStrings.Column04() });
                entity.HasIndex(new[] { MigrationStrings.Column05() });
                entity.HasIndex(new[] { MigrationStrings.Column06() });
                entity.HasIndex(new[] { MigrationStrings.Column07() });
                // Binds this entity to the table name returned by Table01(). Every method ends
                // with its own TableNN() call in the same way.
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, MigrationStrings.Table01());
            }

            /// <summary>
            /// Maps Table02(). Apart from Table05(), it is the only table here with no index
            /// besides the key, so rows are reached efficiently only through IdColumn(). It has
            /// four required strings. All five of its decimal columns and its one DateTime take the
            /// TextType() store string; none uses a DecimalType helper.
            /// </summary>
            internal void ConfigureEntity02(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.IdColumn()).ValueGeneratedOnAdd(), MigrationStrings.IntegerType());
                // IsRequired makes Column09() non-nullable in the model, so a null value cannot be
                // stored once the schema follows it. String properties in this class without
                // IsRequired stay nullable.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column09()).IsRequired(), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column10()).IsRequired(), MigrationStrings.TextType());
                // Column11() is a decimal whose store string comes from TextType(). Column12(),
                // Column14(), Column16() and Column18() in this table make the same choice, so a
                // change to one should be weighed against the others.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column11()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column12()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column13()).IsRequired(), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column14()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column15()).IsRequired(), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column16()), MigrationStrings.TextType());
                // Column17() is the only DateTime in this table and, like Column02() elsewhere,
                // takes TextType().
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.DateTime>(entity.Property<global::System.DateTime>(MigrationStrings.Column17()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column18()), MigrationStrings.TextType());
                entity.HasKey(new[] { MigrationStrings.IdColumn() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, MigrationStrings.Table02());
            }

            /// <summary>
            /// Maps Table03(), the table with the most columns in this class: 28 properties
            /// counting the key. These include nine bool flags, a string with a database default,
            /// several decimals under four different store strings, two optional foreign-looking
            /// ints and two optional DateTimes. Seven single-column, non-unique indexes cover two
            /// optional ints, two flags and three string columns.
            /// </summary>
            internal void ConfigureEntity03(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.IdColumn()).ValueGeneratedOnAdd(), MigrationStrings.IntegerType());
                // Column19() is required, marked ValueGeneratedOnAdd and given DefaultValue01() as
                // its default. When an entity is inserted with the property still null (its CLR
                // default), EF Core can omit the column and let the database fill in that default.
                // An explicit non-null value is written as given.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasDefaultValue<string>(Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column19()).IsRequired().ValueGeneratedOnAdd(), MigrationStrings.TextType()), (object)MigrationStrings.DefaultValue01());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<int>>(entity.Property<global::System.Nullable<int>>(MigrationStrings.Column20()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<int>>(entity.Property<global::System.Nullable<int>>(MigrationStrings.Column21()), MigrationStrings.IntegerType());
                // Column02() repeats the DateTime-as-TextType() mapping from Table01(). Each
                // builder holds its own copy of that setting.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.DateTime>(entity.Property<global::System.DateTime>(MigrationStrings.Column02()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column22()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column23()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column24()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column25()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column26()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column27()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column28()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column29()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column30()), MigrationStrings.IntegerType());
                // Column31() uses DecimalType2(). This table uses DecimalType(), DecimalType2()
                // and DecimalType3() as well as TextType() for its decimals, so the store string
                // is chosen per property.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column31()), MigrationStrings.DecimalType2());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column32()).IsRequired(), MigrationStrings.TextType());
                // Column33() is an optional decimal under DecimalType3(). Being Nullable<decimal>,
                // it may hold null, unlike Column34() on the next line.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<decimal>>(entity.Property<global::System.Nullable<decimal>>(MigrationStrings.Column33()), MigrationStrings.DecimalType3());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column34()), MigrationStrings.DecimalType());
                // Column14() uses DecimalType2() here, while Table02() maps a column of the same
                // name to TextType(). Each builder keeps its own mapping, so editing one does not
                // change the other.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column14()), MigrationStrings.DecimalType2());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column35()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column36()), MigrationStrings.DecimalType());
                // HasMaxLength(40) records a 40-character limit in the model alongside the
                // TextType() store string. A 40-character value is within it; a 41-character value
                // exceeds it. Column37() is also indexed below.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column37()).HasMaxLength(40), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column38()), MigrationStrings.IntegerType());
                // Column39() and Column40() are optional DateTimes, so either may be left empty.
                // Like the non-null Column02(), they take TextType().
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<global::System.DateTime>>(entity.Property<global::System.Nullable<global::System.DateTime>>(MigrationStrings.Column39()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<global::System.DateTime>>(entity.Property<global::System.Nullable<global::System.DateTime>>(MigrationStrings.Column40()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<decimal>>(entity.Property<global::System.Nullable<decimal>>(MigrationStrings.Column41()), MigrationStrings.DecimalType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<decimal>>(entity.Property<global::System.Nullable<decimal>>(MigrationStrings.Column42()), MigrationStrings.DecimalType());
                // Column43() is an optional decimal mapped to TextType(), unlike Column41() and
                // Column42() just above, which use DecimalType().
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<decimal>>(entity.Property<global::System.Nullable<decimal>>(MigrationStrings.Column43()), MigrationStrings.TextType());
                entity.HasKey(new[] { MigrationStrings.IdColumn() });
                entity.HasIndex(new[] { MigrationStrings.Column20() });
                entity.HasIndex(new[] { MigrationStrings.Column21() });
                // Column24() and Column26() are bool flags. Each of these indexes therefore covers
                // at most two distinct non-null values: true and false.
                entity.HasIndex(new[] { MigrationStrings.Column24() });
                entity.HasIndex(new[] { MigrationStrings.Column26() });
                // Column32() is required here with no length limit. Table05() and Table06() cap a
                // column of the same name at 100 and 50 characters respectively.
                entity.HasIndex(new[] { MigrationStrings.Column32() });
                entity.HasIndex(new[] { MigrationStrings.Column35() });
                // The index on Column37() covers a value of at most 40 characters, as declared
                // above.
                entity.HasIndex(new[] { MigrationStrings.Column37() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, MigrationStrings.Table03());
            }

            /// <summary>
            /// Maps Table04(), which has a required string Column44() that must be distinct per
            /// row, a DateTime, two bool flags, a required int Column47() and an optional int
            /// Column48(). Both int columns get plain indexes. Uniqueness of Column44() comes from
            /// the unique index, not from the property settings.
            /// </summary>
            internal void ConfigureEntity04(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.IdColumn()).ValueGeneratedOnAdd(), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column44()).IsRequired(), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.DateTime>(entity.Property<global::System.DateTime>(MigrationStrings.Column02()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column45()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column46()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.Column47()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<int>>(entity.Property<global::System.Nullable<int>>(MigrationStrings.Column48()), MigrationStrings.IntegerType());
                entity.HasKey(new[] { MigrationStrings.IdColumn() });
                // IsUnique turns this index into a uniqueness rule. If one row already holds a
                // given Column44() value, inserting a second row with that same value is rejected.
                // Because Column44() is required, null cannot be used to avoid the rule.
                entity.HasIndex(new[] { MigrationStrings.Column44() }).IsUnique();
                // Column47() is a required int that is indexed in Table04(), Table07(), Table08()
                // and Table09() alike.
                entity.HasIndex(new[] { MigrationStrings.Column47() });
                entity.HasIndex(new[] { MigrationStrings.Column48() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, MigrationStrings.Table04());
            }

            /// <summary>
            /// Maps Table05(), which has a key, a DateTime, two required length-limited strings,
            /// two bool flags and a required int Column50(). It declares no index besides the key,
            /// so lookups by Column49(), Column32() or Column50() have no supporting index in this
            /// model.
            /// </summary>
            internal void ConfigureEntity05(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.IdColumn()).ValueGeneratedOnAdd(), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.DateTime>(entity.Property<global::System.DateTime>(MigrationStrings.Column02()), MigrationStrings.TextType());
                // Column49() is required and limited to 9 characters. A 9-character value fits the
                // declared limit; a 10-character value does not.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column49()).IsRequired().HasMaxLength(9), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column24()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column26()), MigrationStrings.IntegerType());
                // Column32() is capped at 100 characters here, twice the 50 allowed for the same
                // name in Table06().
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column32()).IsRequired().HasMaxLength(100), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.Column50()), MigrationStrings.IntegerType());
                entity.HasKey(new[] { MigrationStrings.IdColumn() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, MigrationStrings.Table05());
            }

            /// <summary>
            /// Maps Table06(), a small table that shares Column24(), Column26() and Column50() with
            /// Table05(). It caps Column32() at 50 characters instead of 100. Column51() is a
            /// required int with its own non-unique index.
            /// </summary>
            internal void ConfigureEntity06(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.IdColumn()).ValueGeneratedOnAdd(), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column24()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column26()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column32()).IsRequired().HasMaxLength(50), MigrationStrings.TextType());
                // Column51() appears only in this table and is the one column here that gets an
                // index.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.Column51()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.Column50()), MigrationStrings.IntegerType());
                entity.HasKey(new[] { MigrationStrings.IdColumn() });
                entity.HasIndex(new[] { MigrationStrings.Column51() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, MigrationStrings.Table06());
            }

            /// <summary>
            /// Maps Table07(), which has 15 properties including four bool flags, an optional
            /// string Column44() and decimals under DecimalType3(), DecimalType() and TextType().
            /// Only Column26() and Column47() are indexed. Three of its names, Column34(),
            /// Column36() and Column44(), carry different nullability or store strings than in
            /// other tables.
            /// </summary>
            internal void ConfigureEntity07(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.IdColumn()).ValueGeneratedOnAdd(), MigrationStrings.IntegerType());
                // Column44() is optional in this table and has no index. In Table04() and
                // Table08(), a column of that name is required and unique.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column44()), MigrationStrings.TextType());
                // Column52() uses DecimalType3() and Column53() uses DecimalType(). Both are
                // non-null decimals.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column52()), MigrationStrings.DecimalType3());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column53()), MigrationStrings.DecimalType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column54()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column26()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column27()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column30()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.Column47()), MigrationStrings.IntegerType());
                // Column34() is a non-null decimal under TextType() here. Table03() maps the same
                // name to DecimalType(), and Table08() maps it to an optional DecimalType().
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column34()), MigrationStrings.TextType());
                // Column36() is optional here, while Table03() declares it as a non-null decimal.
                // Code reading it from this table must handle an absent value.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<decimal>>(entity.Property<global::System.Nullable<decimal>>(MigrationStrings.Column36()), MigrationStrings.DecimalType());
                // Of Column55(), Column56() and Column57(), only Column55() is required; the other
                // two may hold null.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column55()).IsRequired(), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column56()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column57()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<decimal>>(entity.Property<global::System.Nullable<decimal>>(MigrationStrings.Column42()), MigrationStrings.DecimalType());
                entity.HasKey(new[] { MigrationStrings.IdColumn() });
                entity.HasIndex(new[] { MigrationStrings.Column26() });
                entity.HasIndex(new[] { MigrationStrings.Column47() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, MigrationStrings.Table07());
            }

            /// <summary>
            /// Maps Table08(), which has 16 properties. Column44() is required, capped at 64
            /// characters and unique. The table also has four optional ints, each indexed, plus
            /// decimals under DecimalType2() and DecimalType() and one optional DateTime. Six
            /// secondary indexes make it the most-indexed table here after Table03().
            /// </summary>
            internal void ConfigureEntity08(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.IdColumn()).ValueGeneratedOnAdd(), MigrationStrings.IntegerType());
                // Column44() is limited to 64 characters and, through the unique index below, must
                // be distinct per row. A 64-character value fits and a 65-character one exceeds
                // the limit. A second row that repeats an existing value is rejected.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column44()).IsRequired().HasMaxLength(64), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<int>>(entity.Property<global::System.Nullable<int>>(MigrationStrings.Column58()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.DateTime>(entity.Property<global::System.DateTime>(MigrationStrings.Column02()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column24()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column26()), MigrationStrings.IntegerType());
                // Column31() uses DecimalType2() as in Table03(). The same holds for Column14()
                // further down.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column31()), MigrationStrings.DecimalType2());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.Column47()), MigrationStrings.IntegerType());
                // Column34() and Column36() are optional here under DecimalType(), so rows in this
                // table may leave them empty.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<decimal>>(entity.Property<global::System.Nullable<decimal>>(MigrationStrings.Column34()), MigrationStrings.DecimalType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column14()), MigrationStrings.DecimalType2());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<decimal>>(entity.Property<global::System.Nullable<decimal>>(MigrationStrings.Column36()), MigrationStrings.DecimalType());
                // Column59(), Column60() and Column61() are optional ints, each with its own index
                // below, so a row may leave any of them empty.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<int>>(entity.Property<global::System.Nullable<int>>(MigrationStrings.Column59()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<int>>(entity.Property<global::System.Nullable<int>>(MigrationStrings.Column60()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<int>>(entity.Property<global::System.Nullable<int>>(MigrationStrings.Column61()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<global::System.DateTime>>(entity.Property<global::System.Nullable<global::System.DateTime>>(MigrationStrings.Column40()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<decimal>>(entity.Property<global::System.Nullable<decimal>>(MigrationStrings.Column42()), MigrationStrings.DecimalType());
                entity.HasKey(new[] { MigrationStrings.IdColumn() });
                entity.HasIndex(new[] { MigrationStrings.Column44() }).IsUnique();
                // Column58() is an optional int, indexed like the other optional ints in this
                // table.
                entity.HasIndex(new[] { MigrationStrings.Column58() });
                entity.HasIndex(new[] { MigrationStrings.Column47() });
                entity.HasIndex(new[] { MigrationStrings.Column59() });
                entity.HasIndex(new[] { MigrationStrings.Column60() });
                entity.HasIndex(new[] { MigrationStrings.Column61() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, MigrationStrings.Table08());
            }

            /// <summary>
            /// Maps Table09(), which has two required ints, a required DateTime Column69() paired
            /// with an optional DateTime Column66(), two decimals under different store strings,
            /// two bool flags and a required string. Besides plain indexes on Column47() and
            /// Column68(), it declares this class's only composite index, over Column69() then
            /// Column66().
            /// </summary>
            internal void ConfigureEntity09(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.IdColumn()).ValueGeneratedOnAdd(), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.Column62()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.DateTime>(entity.Property<global::System.DateTime>(MigrationStrings.Column02()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.Column63()), MigrationStrings.IntegerType());
                // Column64() and Column65() are both non-null decimals but take different store
                // strings: TextType() for the first, DecimalType() for the second.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column64()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column65()), MigrationStrings.DecimalType());
                // Column66() is the only optional DateTime in this table. It is the second key of
                // the composite index below.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<global::System.DateTime>>(entity.Property<global::System.Nullable<global::System.DateTime>>(MigrationStrings.Column66()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column24()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column67()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column32()).IsRequired(), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.Column47()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<int>>(entity.Property<global::System.Nullable<int>>(MigrationStrings.Column68()), MigrationStrings.IntegerType());
                // Column69() is a required DateTime under TextType(). It is the leading key of the
                // composite index.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.DateTime>(entity.Property<global::System.DateTime>(MigrationStrings.Column69()), MigrationStrings.TextType());
                entity.HasKey(new[] { MigrationStrings.IdColumn() });
                entity.HasIndex(new[] { MigrationStrings.Column47() });
                entity.HasIndex(new[] { MigrationStrings.Column68() });
                // Entries are ordered by Column69() first, then Column66(). A filter on Column69()
                // alone, or on both columns, can use this index. A filter only on Column66()
                // cannot seek on it. Swapping the two names would change which queries it serves.
                entity.HasIndex(new[] { MigrationStrings.Column69(), MigrationStrings.Column66() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, MigrationStrings.Table09());
            }

            /// <summary>
            /// Maps Table10(), which has one bool flag, two strings (one of them required and
            /// unique), a required DateTime and an optional one, five required ints and two
            /// decimals. Plain indexes on Column72(), Column78() and Column80() allow duplicates,
            /// while Column73() must be distinct per row.
            /// </summary>
            internal void ConfigureEntity10(global::Microsoft.EntityFrameworkCore.Metadata.Builders.EntityTypeBuilder entity)
            {
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.IdColumn()).ValueGeneratedOnAdd(), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<bool>(entity.Property<bool>(MigrationStrings.Column70()), MigrationStrings.IntegerType());
                // Column71() is an optional string, unlike the required Column73() two lines
                // below.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column71()), MigrationStrings.TextType());
                // Column72() is a non-null DateTime under TextType() and is indexed. Column76()
                // below is its optional counterpart and has no index.
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.DateTime>(entity.Property<global::System.DateTime>(MigrationStrings.Column72()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<string>(entity.Property<string>(MigrationStrings.Column73()).IsRequired(), MigrationStrings.TextType());
                // Column74() is a decimal under TextType(), whereas Column79() further down uses
                // DecimalType().
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column74()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.Column75()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<global::System.Nullable<global::System.DateTime>>(entity.Property<global::System.Nullable<global::System.DateTime>>(MigrationStrings.Column76()), MigrationStrings.TextType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.Column77()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.Column78()), MigrationStrings.IntegerType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<decimal>(entity.Property<decimal>(MigrationStrings.Column79()), MigrationStrings.DecimalType());
                Microsoft.EntityFrameworkCore.RelationalPropertyBuilderExtensions.HasColumnType<int>(entity.Property<int>(MigrationStrings.Column80()), MigrationStrings.IntegerType());
                entity.HasKey(new[] { MigrationStrings.IdColumn() });
                entity.HasIndex(new[] { MigrationStrings.Column72() });
                // Column73() is required and unique. Once one row holds a value, a second row with
                // the same value is rejected, and null is not allowed.
                entity.HasIndex(new[] { MigrationStrings.Column73() }).IsUnique();
                entity.HasIndex(new[] { MigrationStrings.Column78() });
                entity.HasIndex(new[] { MigrationStrings.Column80() });
                Microsoft.EntityFrameworkCore.RelationalEntityTypeBuilderExtensions.ToTable(entity, MigrationStrings.Table10());
            }
        }
    }
}
