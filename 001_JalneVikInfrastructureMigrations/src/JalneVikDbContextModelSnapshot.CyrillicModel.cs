/*
 * Records the full entity model of JalneVikDbContext as it stands after the latest migration. For
 * every entity it lists each property's CLR type and column type, which properties are required or
 * length-limited, the key, the indexes and the table name. EF Core tooling builds a model from
 * BuildModel and compares it with the model of the current code to work out what the next
 * migration must change, so editing this by hand changes what later migrations generate. Entities
 * are named by their full type name as strings. The only relationships declared are the two
 * required, restrict-on-delete links from ТащутВыдача to Сотрудник and Тащут; other …Id columns
 * get indexes only.
 */
using System;
using JalneVik.Infrastructure.Data;
using Microsoft.EntityFrameworkCore;
using Microsoft.EntityFrameworkCore.Infrastructure;
using Microsoft.EntityFrameworkCore.Migrations;

#nullable disable

namespace JalneVik.Infrastructure.Migrations
{
    [DbContext(typeof(JalneVikDbContext))]
    partial class JalneVikDbContextModelSnapshot : ModelSnapshot
    {
        /// <summary>
        /// Non-nullable CLR types (int, bool, decimal, DateTime) become NOT NULL columns, while
        /// int?, decimal? and DateTime? become nullable ones. Because nullable reference types are
        /// disabled here, a string column is nullable unless IsRequired is called.
        /// </summary>
        protected override void BuildModel(ModelBuilder modelBuilder)
        {
#pragma warning disable 612, 618
            modelBuilder.HasAnnotation("ProductVersion", "9.0.1");

            // АренднаяСтоимость is the only nullable column of this entity. Each of the three
            // indexes covers one column, so a filter on any one of them can use its own index.
            modelBuilder.Entity("JalneVik.Core.Models.БПЛА", b =>
                {
                    // ValueGeneratedOnAdd tells EF Core to leave the key out of the INSERT and
                    // read the database-assigned value back, so a new entity can be added with Id
                    // 0.
                    b.Property<int>("Id").HasColumnType("INTEGER").ValueGeneratedOnAdd();

                    b.Property<int?>("АренднаяСтоимость").HasColumnType("INTEGER");

                    // A DateTime declared as TEXT is stored by the SQLite provider as a text
                    // timestamp rather than a number.
                    b.Property<DateTime>("Дата_добавления").HasColumnType("TEXT");

                    // bool columns declared INTEGER hold 0 for false and 1 for true.
                    b.Property<bool>("Куптованный").HasColumnType("INTEGER");

                    b.Property<bool>("Списанный").HasColumnType("INTEGER");

                    b.Property<string>("ТехнологияСвязи").IsRequired().HasColumnType("TEXT");

                    b.Property<int>("ШтрихКод").HasColumnType("INTEGER");


                    b.HasKey("Id");

                    // Unique index: saving a drone whose ТехнологияСвязи equals another drone's
                    // value makes SaveChanges fail with a constraint error rather than storing a
                    // duplicate.
                    b.HasIndex("ТехнологияСвязи")
                        .IsUnique();

                    b.HasIndex("ШтрихКод");

                    b.HasIndex("АренднаяСтоимость");

                    b.ToTable("дроны");
                });

            modelBuilder.Entity("JalneVik.Core.Models.ВидЗадачи", b =>
                {
                    b.Property<int>("Id").HasColumnType("INTEGER").ValueGeneratedOnAdd();

                    b.Property<DateTime>("Дата_добавления").HasColumnType("TEXT");

                    // HasMaxLength(9) is model metadata. With the plain TEXT column type, SQLite
                    // itself does not enforce it, so a ten-character code is not rejected by the
                    // database.
                    b.Property<string>("Код").IsRequired().HasMaxLength(9).HasColumnType("TEXT");

                    b.Property<string>("Название").IsRequired().HasMaxLength(100).HasColumnType("TEXT");

                    b.Property<int>("Приоритет").HasColumnType("INTEGER");

                    b.Property<bool>("Производится").HasColumnType("INTEGER");

                    b.Property<bool>("Удаленный").HasColumnType("INTEGER");


                    b.HasKey("Id");

                    b.ToTable("видзадачи");
                });

            modelBuilder.Entity("JalneVik.Core.Models.ГруппаТащутов", b =>
                {
                    b.Property<int>("Id").HasColumnType("INTEGER").ValueGeneratedOnAdd();

                    b.Property<bool>("Производится").HasColumnType("INTEGER");

                    b.Property<bool>("Удаленный").HasColumnType("INTEGER");

                    b.Property<string>("Название").IsRequired().HasMaxLength(50).HasColumnType("TEXT");

                    b.Property<int>("СогласующийId").HasColumnType("INTEGER");

                    b.Property<int>("РазработчикId").HasColumnType("INTEGER");


                    b.HasKey("Id");

                    // СогласующийId is indexed but РазработчикId is not, so lookups by
                    // РазработчикId have no index to use.
                    b.HasIndex("СогласующийId");

                    b.ToTable("группатащутов");
                });

            modelBuilder.Entity("JalneVik.Core.Models.ГрузОтгрузка", b =>
                {
                    b.Property<int>("Id").HasColumnType("integer").ValueGeneratedOnAdd();

                    b.Property<int>("ИнструментId").HasColumnType("integer");

                    b.Property<DateTime>("Дата").HasColumnType("DATETIME");

                    b.Property<int>("КоличествоИзменения").HasColumnType("integer");

                    // Тип is required, so inserting an entity whose Тип is null fails on the NOT
                    // NULL column.
                    b.Property<string>("Тип").IsRequired().HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("ИнструментId");

                    b.ToTable("погрузкаВыгрузка");
                });

            modelBuilder.Entity("JalneVik.Core.Models.ДоставкаОтправление", b =>
                {
                    b.Property<int>("Id").HasColumnType("INTEGER").ValueGeneratedOnAdd();

                    b.Property<string>("Комментарий").HasColumnType("TEXT");

                    // ВесГруза is a decimal declared REAL and ОбъемГруза below is a decimal
                    // declared TEXT, so the same CLR type ends up with a different declared column
                    // type in each column.
                    b.Property<decimal>("ВесГруза").HasColumnType("REAL");

                    // DECIMAL(18,6) allows 18 digits in total with 6 after the point, leaving 12
                    // before it, e.g. 999999999999.999999. SQLite keeps this only as the declared
                    // type name.
                    b.Property<decimal>("Стоимость").HasColumnType("DECIMAL(18,6)");

                    b.Property<bool>("Завершенный").HasColumnType("INTEGER");

                    b.Property<bool>("Удаленный").HasColumnType("INTEGER");

                    b.Property<bool>("Срочный").HasColumnType("INTEGER");

                    b.Property<bool>("Оплаченный").HasColumnType("INTEGER");

                    b.Property<int>("КоличествоТащутов").HasColumnType("INTEGER");

                    b.Property<decimal>("ОбъемГруза").HasColumnType("TEXT");

                    // Both distances are decimal?, so either may be left NULL independently of the
                    // other.
                    b.Property<decimal?>("РасстояниеБезНагрузки").HasColumnType("DECIMAL(18,6)");

                    b.Property<decimal?>("РасстояниеСНагрузкой").HasColumnType("DECIMAL(18,6)");

                    // МестоНазначения is the only required string in this entity; Комментарий,
                    // Цель and ГруппаТащутов may be NULL.
                    b.Property<string>("МестоНазначения").IsRequired().HasColumnType("TEXT");

                    b.Property<string>("Цель").HasColumnType("TEXT");

                    // ГруппаТащутов here is a plain text column, not a key into группатащутов.
                    b.Property<string>("ГруппаТащутов").HasColumnType("TEXT");


                    b.HasKey("Id");

                    b.HasIndex("Удаленный");

                    b.HasIndex("КоличествоТащутов");

                    b.ToTable("доставкаотправление");
                });

            modelBuilder.Entity("JalneVik.Core.Models.Задача", b =>
                {
                    b.Property<int>("Id").HasColumnType("INTEGER").ValueGeneratedOnAdd();

                    b.Property<decimal>("PaxTarget").HasColumnType("TEXT");

                    b.Property<bool>("Блокирующая").HasColumnType("INTEGER");

                    b.Property<int>("ВидЗадачиId").HasColumnType("INTEGER");

                    // ДатаЗавершения is DateTime? and may be NULL, while ДатаНачала must always be
                    // set.
                    b.Property<DateTime?>("ДатаЗавершения").HasColumnType("TEXT");

                    b.Property<DateTime>("ДатаНачала").HasColumnType("TEXT");

                    b.Property<decimal>("ИтоговыйPax").HasColumnType("DECIMAL(18,6)");

                    b.Property<string>("КодЗадачи").IsRequired().HasColumnType("TEXT");

                    b.Property<string>("Комментарий").HasColumnType("TEXT");

                    b.Property<int>("ОписаниеId").HasColumnType("INTEGER");

                    b.Property<int>("ПриоритетЗадачи").HasColumnType("INTEGER");

                    b.Property<int>("ДоставкаОтправлениеId").HasColumnType("INTEGER");


                    b.HasKey("Id");

                    b.HasIndex("ДатаНачала");

                    // КодЗадачи is both required and unique, so every task row carries a distinct
                    // non-null code, and saving a second task with the same code fails.
                    b.HasIndex("КодЗадачи")
                        .IsUnique();

                    b.HasIndex("ДоставкаОтправлениеId");

                    b.HasIndex("ВидЗадачиId");

                    b.ToTable("задачи");
                });

            modelBuilder.Entity("JalneVik.Core.Models.Инструмент", b =>
                {
                    b.Property<int>("Id").HasColumnType("INTEGER").ValueGeneratedOnAdd();

                    b.Property<decimal>("Вес").HasColumnType("DECIMAL(18,6)");

                    b.Property<string>("ИнвентарныйНомер").IsRequired().HasColumnType("TEXT");

                    // Найденный and Потеряный are two independent bools, so the model itself
                    // allows both to be true, or both false, at once.
                    b.Property<bool>("Найденный").HasColumnType("INTEGER");

                    b.Property<bool>("Потеряный").HasColumnType("INTEGER");

                    b.Property<int>("ВидИнструментаId").HasColumnType("INTEGER");


                    b.HasKey("Id");

                    b.HasIndex("ВидИнструментаId");

                    b.ToTable("инструментлист");
                });

            modelBuilder.Entity("JalneVik.Core.Models.КоличествоТащутов", b =>
                {
                    b.Property<int>("Id").HasColumnType("integer").ValueGeneratedOnAdd();

                    // Комментарии is the only length-limited column here, at 500 characters, and
                    // it is nullable.
                    b.Property<string>("Комментарии").HasMaxLength(500).HasColumnType("TEXT");

                    // decimal(18,2) keeps two places after the point and up to 16 before it, e.g.
                    // 1234.56. All three quantity columns share this precision.
                    b.Property<decimal>("КоличествоКгВПодвязке").HasColumnType("decimal(18,2)");

                    b.Property<decimal>("КоличествоПоЖурналу").HasColumnType("decimal(18,2)");

                    b.Property<decimal>("КоличествоРеально").HasColumnType("decimal(18,2)");

                    b.Property<DateTime>("ДатаСверки").HasColumnType("DATETIME");

                    b.Property<int>("ИнструментId").HasColumnType("INTEGER");


                    b.HasKey("Id");

                    b.HasIndex("ИнструментId");

                    b.ToTable("количествотащутов");
                });

            modelBuilder.Entity("JalneVik.Core.Models.Локация", b =>
                {
                    b.Property<int>("Id").HasColumnType("INTEGER").ValueGeneratedOnAdd();

                    b.Property<int?>("АдресId").HasColumnType("INTEGER");

                    b.Property<decimal>("Дистанция").HasColumnType("DECIMAL(18,6)");

                    b.Property<int?>("ЗадачаId").HasColumnType("INTEGER");

                    b.Property<string>("Комментарий").HasColumnType("TEXT");

                    b.Property<decimal>("КоординатаX").HasColumnType("decimal(18,2)");

                    b.Property<decimal>("КоординатаY").HasColumnType("decimal(18,2)");

                    b.Property<string>("GeoHash").HasColumnType("TEXT");

                    // НазваниеОбъекта has a database default of "-". When the entity's value is
                    // null at insert, EF Core leaves the column out of the INSERT, SQLite fills in
                    // "-", and the value is read back into the entity. This is how a required
                    // column accepts an entity with no name set.
                    b.Property<string>("НазваниеОбъекта").IsRequired().ValueGeneratedOnAdd().HasColumnType("TEXT").HasDefaultValue("-");

                    b.Property<int>("ПроектId").HasColumnType("INTEGER");

                    b.Property<decimal>("ПройденоPax").HasColumnType("TEXT");

                    b.Property<int>("ТипLocationId").HasColumnType("INTEGER");

                    b.Property<decimal>("Точность").HasColumnType("DECIMAL(18,6)");

                    b.Property<string>("Информация").HasColumnType("TEXT");


                    b.HasKey("Id");

                    // АдресId and ЗадачаId are nullable, so several rows may share NULL in these
                    // indexes. Only ТипLocationId and ПроектId are always set.
                    b.HasIndex("ТипLocationId");

                    b.HasIndex("АдресId");

                    b.HasIndex("ЗадачаId");

                    b.HasIndex("ПроектId");

                    b.ToTable("локации");
                });

            modelBuilder.Entity("JalneVik.Core.Models.ТипLocation", b =>
                {
                    b.Property<int>("Id").HasColumnType("INTEGER").ValueGeneratedOnAdd();

                    b.Property<int?>("КоличествоТащутов").HasColumnType("INTEGER");

                    b.Property<int?>("МаксимальноеКоличество").HasColumnType("INTEGER");

                    b.Property<string>("Название").IsRequired().HasColumnType("TEXT");

                    b.Property<string>("Обозначение").IsRequired().HasColumnType("TEXT");

                    b.Property<string>("Описание").HasColumnType("TEXT");

                    b.Property<string>("Примечание").HasColumnType("TEXT");

                    b.Property<bool>("Производится").HasColumnType("INTEGER");

                    // РодительId is nullable and indexed below. No relationship is declared for
                    // it, so the model places no rule on which values it holds.
                    b.Property<int?>("РодительId").HasColumnType("INTEGER");

                    b.Property<decimal>("Температура").HasColumnType("DECIMAL(18,6)");

                    b.Property<int>("ВидПочвы").HasColumnType("INTEGER");

                    b.Property<string>("ВидТащута").HasColumnType("TEXT");

                    b.Property<string>("ИнформацияоТащуте").HasColumnType("TEXT");

                    b.Property<decimal>("СреднийРазмерТащута").HasColumnType("DECIMAL(18,6)");


                    b.HasKey("Id");

                    // КоличествоТащутов is a nullable int here, unlike the non-null int column of
                    // the same name in other entities.
                    b.HasIndex("КоличествоТащутов");

                    b.HasIndex("ВидПочвы");

                    b.HasIndex("РодительId");

                    b.ToTable("типлокаций");
                });

            modelBuilder.Entity("JalneVik.Core.Models.ОбъединенныеТащуты", b =>
                {
                    b.Property<int>("Id").HasColumnType("INTEGER").ValueGeneratedOnAdd();

                    b.Property<bool>("Активнный").HasColumnType("INTEGER");

                    b.Property<decimal>("ВесПосылки").HasColumnType("TEXT");

                    b.Property<DateTime>("Дата_добавления").HasColumnType("TEXT");

                    b.Property<DateTime>("ДатаФормирования").HasColumnType("TEXT");

                    b.Property<DateTime?>("ДатаЗакрытия").HasColumnType("TEXT");

                    b.Property<int>("ДоставкаОтправлениеId").HasColumnType("INTEGER");

                    b.Property<int>("КоличествоТащутов").HasColumnType("INTEGER");

                    b.Property<string>("Название").IsRequired().HasColumnType("TEXT");

                    b.Property<decimal>("ОбъемПосылки").HasColumnType("DECIMAL(18,6)");

                    // СотрудникId is the only nullable id in this entity; ДоставкаОтправлениеId is
                    // always required.
                    b.Property<int?>("СотрудникId").HasColumnType("INTEGER");

                    b.Property<bool>("Удаленный").HasColumnType("INTEGER");

                    b.Property<int>("НомерПосылки").HasColumnType("INTEGER");


                    b.HasKey("Id");

                    b.HasIndex("ДоставкаОтправлениеId");

                    b.HasIndex("СотрудникId");

                    // Composite index ordered ДатаФормирования then ДатаЗакрытия. It serves
                    // filters on ДатаФормирования alone or on both columns, but not a filter on
                    // ДатаЗакрытия alone.
                    b.HasIndex("ДатаФормирования", "ДатаЗакрытия");

                    b.ToTable("объединенныетащуты");
                });

            modelBuilder.Entity("JalneVik.Core.Models.Проект", b =>
                {
                    b.Property<int>("Id").HasColumnType("INTEGER").ValueGeneratedOnAdd();

                    // Рельеф is a nullable int with its own index.
                    b.Property<int?>("Рельеф").HasColumnType("INTEGER");

                    b.Property<decimal>("Бюджет").HasColumnType("DECIMAL(18,6)");

                    b.Property<DateTime>("Создан").HasColumnType("TEXT");

                    b.Property<int?>("РуководительId").HasColumnType("INTEGER");

                    b.Property<bool>("Удален").HasColumnType("INTEGER");

                    b.Property<bool>("Архивный").HasColumnType("INTEGER");

                    // Название is required and capped at 150 characters in the model.
                    b.Property<string>("Название").IsRequired().HasMaxLength(150).HasColumnType("TEXT");

                    b.Property<decimal>("ПланируемаяТочность").HasColumnType("DECIMAL(18,6)");

                    b.Property<int>("ПланируемыйЗахват").HasColumnType("INTEGER");


                    b.HasKey("Id");

                    b.HasIndex("Рельеф");

                    b.ToTable("проекты");
                });

            modelBuilder.Entity("JalneVik.Core.Models.Программное_обеспечение", b =>
                {
                    b.Property<int>("Id").HasColumnType("INTEGER").ValueGeneratedOnAdd();

                    b.Property<string>("Название").IsRequired().HasMaxLength(150).HasColumnType("TEXT");

                    b.Property<decimal>("ТочностьПС").HasColumnType("DECIMAL(18,6)");

                    b.Property<int>("ПланируемыйЗахватПС").HasColumnType("INTEGER");

                    b.Property<int>("Приоритет").HasColumnType("INTEGER");


                    b.HasKey("Id");

                    // Only ПланируемыйЗахватПС is indexed. Lookups by Приоритет or ТочностьПС have
                    // no index.
                    b.HasIndex("ПланируемыйЗахватПС");

                    b.ToTable("програмноеобеспечение");
                });

            modelBuilder.Entity("JalneVik.Core.Models.Сотрудник", b =>
                {
                    b.Property<int>("Id").HasColumnType("INTEGER").ValueGeneratedOnAdd();

                    b.Property<int?>("БПЛАId").HasColumnType("INTEGER");

                    b.Property<int?>("ГруппаТащутовId").HasColumnType("INTEGER");

                    b.Property<int>("ДолжностьId").HasColumnType("INTEGER");

                    b.Property<decimal?>("Надбавка").HasColumnType("DECIMAL(18,6)");

                    b.Property<decimal>("Оклад").HasColumnType("decimal(18,2)");

                    b.Property<decimal>("Премия").HasColumnType("decimal(18,2)");

                    b.Property<int?>("ПроектId").HasColumnType("INTEGER");

                    b.Property<bool>("Производитель_работ").HasColumnType("INTEGER");

                    b.Property<decimal?>("Стаж").HasColumnType("DECIMAL(18,6)");

                    b.Property<bool>("Удален").HasColumnType("INTEGER");

                    // ИНН is required, limited to 64 characters in the model and made unique
                    // below, so no two employee rows may share a value.
                    b.Property<string>("ИНН").IsRequired().HasMaxLength(64).HasColumnType("TEXT");

                    b.Property<decimal?>("Зарплата").HasColumnType("DECIMAL(18,6)");

                    b.Property<DateTime>("Дата_приема").HasColumnType("TEXT");

                    // ГруппаId and ГруппаТащутовId are separate nullable columns, each with its
                    // own index below.
                    b.Property<int?>("ГруппаId").HasColumnType("INTEGER");

                    // ДатаСогласияНаОбработкуДанных is nullable, so an employee row can be stored
                    // without it.
                    b.Property<DateTime?>("ДатаСогласияНаОбработкуДанных").HasColumnType("TEXT");

                    b.HasKey("Id");

                    b.HasIndex("ИНН")
                        .IsUnique();

                    b.HasIndex("ГруппаId");

                    b.HasIndex("ДолжностьId");

                    b.HasIndex("ПроектId");

                    b.HasIndex("ГруппаТащутовId");

                    b.HasIndex("БПЛАId");

                    b.ToTable("сотрудники");
                });

            modelBuilder.Entity("JalneVik.Core.Models.Тащут", b =>
                {
                    b.Property<int>("Id").HasColumnType("integer").ValueGeneratedOnAdd();

                    b.Property<bool>("TestOption").HasColumnType("INTEGER");

                    b.Property<decimal>("Дистанция").HasColumnType("DECIMAL(18,6)");

                    b.Property<decimal>("ОсадкиМесМИН").HasColumnType("DECIMAL(18,6)");

                    b.Property<decimal>("Размер").HasColumnType("DECIMAL(18,6)");

                    b.Property<decimal>("СреднийРазмер").HasColumnType("DECIMAL(18,6)");

                    // Толщинаснега and ИмеющийсяРазмер are the only nullable decimals of this
                    // entity; the other four decimals are NOT NULL.
                    b.Property<decimal?>("Толщинаснега").HasColumnType("DECIMAL(18,6)");

                    b.Property<string>("Гендер").HasColumnType("TEXT");

                    b.Property<string>("Комментарий").HasColumnType("TEXT");

                    b.Property<decimal?>("ИмеющийсяРазмер").HasColumnType("DECIMAL(18,6)");

                    b.HasKey("Id");

                    // Дистанция is the only indexed column besides the key.
                    b.HasIndex("Дистанция");

                    b.ToTable("тащуты");
                });

            modelBuilder.Entity("JalneVik.Core.Models.ТащутВыдача", b =>
                {
                    b.Property<int>("Id").HasColumnType("integer").ValueGeneratedOnAdd();

                    b.Property<string>("Комментарий").HasColumnType("text");

                    b.Property<int>("КоличествоВыдано").HasColumnType("integer");

                    b.Property<DateTime>("ДатаВыдачи").HasColumnType("datetime");

                    b.Property<bool>("Исправленный").HasColumnType("INTEGER");

                    b.Property<int>("НомерВыдачи").HasColumnType("integer");

                    b.Property<int>("СотрудникОтдавшийId").HasColumnType("integer");

                    b.Property<int>("ТащутийId").HasColumnType("integer");

                    b.Property<bool>("Черновик").HasColumnType("INTEGER");


                    b.HasKey("Id");

                    b.HasIndex("СотрудникОтдавшийId");

                    b.HasIndex("ТащутийId");

                    b.ToTable("тащутивыдавали");

                    // HasOne(...).WithMany() declares the link from this side only, so Сотрудник
                    // gets no collection navigation back. IsRequired keeps СотрудникОтдавшийId
                    // non-null. DeleteBehavior.Restrict stops EF Core from cascading, so deleting
                    // an employee still referenced by an issue row fails instead of removing those
                    // rows.
                    b.HasOne("JalneVik.Core.Models.Сотрудник", "СотрудникОтдавший")
                        .WithMany()
                        .HasForeignKey("СотрудникОтдавшийId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    // The same required, restrict-on-delete link is declared to Тащут through
                    // ТащутийId. Deleting a Тащут that is still referenced here fails.
                    b.HasOne("JalneVik.Core.Models.Тащут", "Тащутий")
                        .WithMany()
                        .HasForeignKey("ТащутийId")
                        .OnDelete(DeleteBehavior.Restrict)
                        .IsRequired();

                    // Navigation registers СотрудникОтдавший and Тащутий as the navigation
                    // properties of the two links above, so they can be loaded with Include.
                    b.Navigation("СотрудникОтдавший");

                    b.Navigation("Тащутий");
                });
#pragma warning restore 612, 618
        }
    }
}
